/*
 * Contract for listing Bluetooth device names and sending text to a named device for printing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.DependecyServices
{
    public interface IBlueToothService
    {
        IList<string> GetDeviceList();
        Task Print(string deviceName, String text);
    }
}
