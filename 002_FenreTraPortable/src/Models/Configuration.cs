using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// A company's print and e-mail settings (cached as JSON under "ciaConfiguration"): the PDF
    /// template of each document type, the line colours, the reply-to address and the note.
    /// </summary>
    public class Configuration
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public long configuracion_id { get; set; }
        public string plantillaFactura { get; set; }
        public string plantillaFacturaExportacion { get; set; }
        public string plantillaTiquete { get; set; }
        public string plantillaRecibo { get; set; }
        public string plantillaNotaCredito { get; set; }
        public string plantillaNotaDebito { get; set; }
        public string plantillaProforma { get; set; }
        public string colorLineExternal { get; set; }
        public string colorLineInternal { get; set; }
        public string emailReply { get; set; }
        public string Notaplantilla { get; set; }

        /// <summary>
        /// The settings of the company cia_id (one of the account's companies).
        /// </summary>
        public Task<Reply<Configuration>> GetConfiguration(long cia_id)
        {
            return ServiceClient.Get<Reply<Configuration>>("Configuration/GetConfiguration", Token, new { cia_id });
        }

        /// <summary>
        /// Saves the settings of the company selectCia_id; colours may come with "%" for "#".
        /// </summary>
        public Task<Reply<bool>> SaveConfiguration(string colorLineExternal, string colorLineInternal, long configuracion_id, string emailReply, string notaPlantilla, string plantillaFactura, string plantillaFacturaExportacion, string plantillaNotaCredito, string plantillaNotaDebito, string plantillaProforma, string plantillaRecibo, string plantillaTiquete, long selectCia_id)
        {
            return ServiceClient.Post<Reply<bool>>("Configuration/SaveConfiguration", Token, new { colorLineExternal, colorLineInternal, configuracion_id, emailReply, notaPlantilla, plantillaFactura, plantillaFacturaExportacion, plantillaNotaCredito, plantillaNotaDebito, plantillaProforma, plantillaRecibo, plantillaTiquete, selectCia_id });
        }
    }
}
