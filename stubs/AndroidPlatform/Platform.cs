// Stands in for Xamarin.Forms' Android platform (Forms.Init and the activity): platform services, then the text screen and its input.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidPlatform
{
    public static class Platform
    {
        static bool initialized;

        /// <summary>
        /// What Forms.Init does on Android: Device.PlatformServices, Device.Info and the system resources.
        /// </summary>
        public static void Init()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            // Android has the Windows code pages (1252 and others) built in.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            HttpWatch.Start();
        }

        /// <summary>
        /// Creates the app on the UI thread, starts it and runs the commands read from input until it ends or
        /// quits, writing the screen to output after each one.
        /// </summary>
        public static void Run(Func<Application> create, TextReader input, TextWriter output)
        {
            using (var session = Session.Start(create))
            {
                output.Write(session.Screen());
                string line;
                while (!session.Ended && (line = input.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    if (input != Console.In || Console.IsInputRedirected)
                    {
                        output.WriteLine("> " + line);
                    }
                    output.Write(session.Execute(line));
                    output.Flush();
                }
            }
        }
    }

    sealed class PlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        static UiLoop Loop => UiLoop.Main ?? throw new InvalidOperationException("No UI loop is running.");

        public bool IsInvokeRequired => UiLoop.Main?.IsUiThread != true;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Loop.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Loop.StartTimer(interval, callback);

        public Ticker CreateTicker() => new InstantTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        // Android's text sizes in dp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Subtitle => 16,
            NamedSize.Title => 24,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine("(opens " + uri + ")");

        public void QuitApplication() => Session.Current?.End();

        // Nothing is drawn, so views measure as empty.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    sealed class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Nothing is drawn, so every animation jumps to its end on the UI thread.
    sealed class InstantTicker : Ticker
    {
        protected override void EnableTimer() => UiLoop.Main?.Post(_ => SendFinish(), null);

        protected override void DisableTimer()
        {
        }
    }
}
