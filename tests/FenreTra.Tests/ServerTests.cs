// Part of the tests: the server stand-in's shared parts (token check, SignalR connection).
using System.Net;
using System.Net.Http.Headers;
using Xunit;

namespace FenreTra.Tests
{
    [Collection("server")]
    public class ServerTests
    {
        readonly ServerFixture server;

        public ServerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task WrongTokenIsRefused()
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Get, server.Url + "prodv3/api/Cuenta/GetCountDocuments");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "not-a-token");
            var response = await http.SendAsync(request);
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }

        [Fact]
        public async Task SignalRServiceGetsConnectionId()
        {
            FenreTra.Portable.Configuracion.urlSignalR = server.Url + "reportes/signalr";
            Assert.False(string.IsNullOrEmpty(await new FenreTra.Portable.Helpers.SignalRService().StartConnenctionHub()));
        }

        [Fact]
        public async Task CheckConnectionTellsWhetherTheServerAnswers()
        {
            var check = new FenreTra.Portable.Helpers.CheckConnection();
            Assert.True(await check.CheckConnectionAsync(server.Url + "prodv3/api/"));
            Assert.False(await check.CheckConnectionAsync("http://127.0.0.1:1/prodv3/api/"));
        }
    }
}
