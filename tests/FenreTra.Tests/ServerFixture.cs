// Part of the tests: runs the server stand-in in the test process on a free loopback port.
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace FenreTra.Tests
{
    public class ServerFixture : IDisposable
    {
        readonly WebApplication app;

        /// <summary>The stand-in's address, e.g. http://127.0.0.1:41234/ (what FENRETRA_SERVER would be).</summary>
        public string Url { get; }

        public ServerFixture()
        {
            app = FenreTraApi.Server.Start("http://127.0.0.1:0");
            Url = app.Urls.First().TrimEnd('/') + "/";
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
