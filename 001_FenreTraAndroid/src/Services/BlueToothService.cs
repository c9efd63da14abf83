// Stands in for the paired Bluetooth printers: named by FENRETRA_PRINTERS, each prints by appending to printers/<name>.txt in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenreTra.Portable.DependecyServices;

namespace FenreTra.Android
{
    public class BlueToothService : IBlueToothService
    {
        public IList<string> GetDeviceList()
        {
            var names = Environment.GetEnvironmentVariable("FENRETRA_PRINTERS");
            // Splits the variable on commas, trims each name and drops empty ones, so " A, ,B"
            // gives [A, B]; an unset or empty variable gives the single printer "Impresora".
            return (string.IsNullOrEmpty(names) ? "Impresora" : names).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
        }

        public async Task Print(string deviceName, String text)
        {
            // The list is read from the environment again on each print, and the name must match
            // one of its entries exactly, case included.
            if (!GetDeviceList().Contains(deviceName))
            {
                throw new InvalidOperationException(deviceName + " is not a paired printer.");
            }
            var folder = Path.Combine(MainActivity.DataFolder, "printers");
            Directory.CreateDirectory(folder);
            // Appends, so successive prints to one printer pile up in the same file; the folder is
            // created first because appending does not create it.
            await File.AppendAllTextAsync(Path.Combine(folder, deviceName + ".txt"), text);
        }
    }
}
