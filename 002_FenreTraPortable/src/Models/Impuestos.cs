using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Tax of the catalogue, and the client for the tax list; cached as "listTaxes".
    /// </summary>
    public class Impuestos
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        public string impuesto_id { get; set; }
        /// <summary>
        /// Hacienda rate code; "10" is the exempt entry.
        /// </summary>
        public string Codigo { get; set; }
        public string impuestoTipo_id { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// Rate as text, e.g. "13.0".
        /// </summary>
        public string monto { get; set; }
        public int buttonID { get; set; }

        public Task<List<Impuestos>> GetTaxes()
        {
            return ServiceClient.Get<List<Impuestos>>("Impuestos/GetTaxes", Token, new { cia_id = Cia_id });
        }
    }
}
