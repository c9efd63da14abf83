using System;
using System.IO;
using AndroidPlatform;
using FenreTra.Portable;
using FenreTra.Portable.DependecyServices;
using FenreTra.Portable.Interfaces;
using Xamarin.Forms;

namespace FenreTra.Android
{
    /// <summary>
    /// The start, as the Android head's activity: settings, platform services, then the app on the platform.
    /// </summary>
    public class MainActivity
    {
        /// <summary>The folder of the device's state (FENRETRA_DATA).</summary>
        public static string DataFolder { get; private set; }

        public static void Main(string[] args)
        {
            Platform.Run(OnCreate, Console.In, Console.Out);
        }

        /// <summary>
        /// Reads the settings, points every server address at FENRETRA_SERVER, registers the services the
        /// shared code asks DependencyService for and creates the app. Runs on the UI thread.
        /// </summary>
        public static App OnCreate()
        {
            var server = Setting("FENRETRA_SERVER", "http://127.0.0.1:5080/");
            DataFolder = Path.GetFullPath(Setting("FENRETRA_DATA", ".fenretra"));
            Configuracion.urlCloudtest = OnServer(Configuracion.urlCloudtest, server);
            Configuracion.urlCloud = OnServer(Configuracion.urlCloud, server);
            Configuracion.urlApiReportes = OnServer(Configuracion.urlApiReportes, server);
            Configuracion.urlApi = OnServer(Configuracion.urlApi, server);
            Configuracion.urlSignalR = OnServer(Configuracion.urlSignalR, server);
            // Android has the Windows code pages; the print text is decoded as 1252 (PrintPageVM).
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            DependencyService.Register<ILocalize, Localize>();
            DependencyService.Register<IFiles, Files>();
            DependencyService.Register<IBlueToothService, BlueToothService>();
            DependencyService.Register<IPrintService, PrintService>();
            DependencyService.Register<ISpeechToText, SpeechToText>();
            return new App();
        }

        static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        // Replaces scheme://host[:port] of the address with the server's, keeping the path.
        static string OnServer(string url, string server)
        {
            var path = url.IndexOf('/', url.IndexOf("://") + 3);
            return server.TrimEnd('/') + url.Substring(path);
        }
    }
}
