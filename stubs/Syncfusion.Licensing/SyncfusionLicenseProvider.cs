// Stand-in for Syncfusion's licence check (Syncfusion.Licensing): no key is valid for the stand-ins, so the app runs unlicensed and says so once.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static bool reported;

        public static void RegisterLicense(string licenseKey)
        {
            // No key is ever accepted: there is no licence for the stand-in controls.
            if (!reported)
            {
                reported = true;
                Console.WriteLine("Syncfusion: the licence key is not valid; the controls run unlicensed.");
            }
        }
    }
}
