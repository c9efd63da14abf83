using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// A tutorial video; link is the page the app builds from the embed code linkvideo.
    /// </summary>
    public class Help
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public string tituloVideo { get; set; }
        public string descripcionVideo { get; set; }
        public string linkvideo { get; set; }
        [JsonIgnore]
        public HtmlWebViewSource link { get; set; }

        /// <summary>
        /// The videos of the app appName whose texts contain busqueda, cantidad of them from indice.
        /// </summary>
        public Task<Reply<List<Help>>> GetVideosPaging(string busqueda, int cantidad, int indice, string appName)
        {
            return ServiceClient.Get<Reply<List<Help>>>("Help/GetVideosPaging", Token, new { cia_id = Cia_id, busqueda, cantidad, indice, appName });
        }
    }
}
