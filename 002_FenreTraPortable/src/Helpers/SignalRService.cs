/*
 * Opens a SignalR hub connection to Configuracion.urlSignalR with a proxy for myHub and returns
 * the connection id. If any step throws, it returns an empty string.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;

namespace FenreTra.Portable.Helpers
{
    public class SignalRService
    {
        HubConnection Connectionhub;
        public async Task<string> StartConnenctionHub()
        {
            try
            {
                // Passing false uses the URL as given instead of appending the default /signalr
                // path.
                Connectionhub = new HubConnection(Configuracion.urlSignalR, false);
                // The hub proxy must be created before Start; the returned proxy is not kept.
                Connectionhub.CreateHubProxy("myHub");
                await Connectionhub.Start();
                string conecctionApp_id = Connectionhub.ConnectionId;

                return conecctionApp_id;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
