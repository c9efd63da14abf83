// Part of the tests: boots the app through the head's start on the stand-in platform, against the server stand-in.
using AndroidPlatform;
using FenreTra.Portable.Interfaces;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xunit;

namespace FenreTra.Tests
{
    /// <summary>
    /// Base of the tests that drive the app. Every test class that uses it is in the "server" collection, so one
    /// app runs at a time.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        static bool started;
        protected readonly ServerFixture Server;
        protected Session App;

        protected AppTest(ServerFixture server)
        {
            Server = server;
        }

        /// <summary>Starts the app as MainActivity does, on a fresh data folder, and returns the first screen.</summary>
        protected string Boot()
        {
            Environment.SetEnvironmentVariable("FENRETRA_SERVER", Server.Url);
            Environment.SetEnvironmentVariable("FENRETRA_DATA", Directory.CreateTempSubdirectory("fenretra").FullName);
            App = Start();
            return App.Screen();
        }

        /// <summary>
        /// Starts the app as MainActivity does. Languages writes the "Language" key once a process, when first used;
        /// on a later start in this process the key is written here as a fresh process's Languages would.
        /// </summary>
        protected static Session Start()
        {
            var app = Session.Start(FenreTra.Android.MainActivity.OnCreate);
            if (started)
            {
                CrossSecureStorage.Current.SetValue("Language", DependencyService.Get<ILocalize>().GetCurrentCultureInfo().Name);
            }
            started = true;
            return app;
        }

        /// <summary>Boots the app and signs in as the seeded user; returns the first page after sign-in.</summary>
        protected string SignIn()
        {
            Boot();
            Do("type txtEmail demo@fenretra.test");
            Do("type txtPassword demo1234");
            return Do("tap btnLogin");
        }

        /// <summary>Runs one input command and returns the screen, failing on any error the app raised.</summary>
        protected string Do(string command)
        {
            var screen = App.Execute(command);
            Assert.True(App.Errors.Count == 0, string.Join("\n", App.Errors) + "\n" + screen);
            return screen;
        }

        public void Dispose()
        {
            App?.Dispose();
        }
    }
}
