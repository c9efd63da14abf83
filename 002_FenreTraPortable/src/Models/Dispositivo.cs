using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// The device of a signed-in user, registered for push notices.
    /// </summary>
    public class Dispositivo
    {
        public string cta_id { get; set; }
        public long usuario_id { get; set; }
        public string player_id { get; set; }
        public string app_codigo { get; set; }

        public Task<Reply<bool>> PostDispositivoRegistrar(string accessToken)
        {
            return ServiceClient.Post<Reply<bool>>("Dispositivo/PostDispositivoRegistrar", accessToken, this);
        }
    }
}
