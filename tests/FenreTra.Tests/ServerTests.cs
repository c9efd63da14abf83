// Part of the tests: the server stand-in's shared parts (token check, SignalR connection).
using System.Net;
using System.Net.Http.Headers;
using Microsoft.AspNet.SignalR.Client;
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
        public async Task SignalRGivesConnectionId()
        {
            var connection = new HubConnection(server.Url + "reportes/signalr", false);
            connection.CreateHubProxy("myHub");
            await connection.Start();
            Assert.False(string.IsNullOrEmpty(connection.ConnectionId));
            connection.Stop();
        }
    }
}
