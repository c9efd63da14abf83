using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Payment method (cash, card, ...), and the client for their list.
    /// </summary>
    public class FormaDePago
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// Hacienda code, e.g. "01" cash.
        /// </summary>
        public string formaPago_id { get; set; }
        public string nombre { get; set; }

        public Task<List<FormaDePago>> GetFormaDePago()
        {
            return ServiceClient.Get<List<FormaDePago>>("FormaDePago/GetFormaDePago", Token, new { cia_id = Cia_id });
        }
    }
}
