// Stands in for the system's print of a file: the file is copied into printers/ in the data folder.
using System.IO;
using FenreTra.Portable.Interfaces;

namespace FenreTra.Android
{
    public class PrintService : IPrintService
    {
        public void Print(string fileName)
        {
            var folder = Path.Combine(MainActivity.DataFolder, "printers");
            Directory.CreateDirectory(folder);
            File.Copy(fileName, Path.Combine(folder, Path.GetFileName(fileName)), true);
        }
    }
}
