using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Currency, and the client for the currency and exchange-rate calls; cached as "listCoins".
    /// </summary>
    public class Moneda
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// ISO code, e.g. "CRC", "USD".
        /// </summary>
        public string moneda_id { get; set; }
        public string descripcion { get; set; }

        public Task<List<Moneda>> GetCoins()
        {
            return ServiceClient.Get<List<Moneda>>("Moneda/GetCoins", Token, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Today's rate of the currency; Obj null when none is published for today.
        /// </summary>
        public Task<Reply<TipoCambioBCCR>> GetExchangeRateByDate(string moneda)
        {
            return ServiceClient.Get<Reply<TipoCambioBCCR>>("Moneda/GetExchangeRateByDate", Token, new { cia_id = Cia_id, moneda });
        }

        /// <summary>
        /// Latest published dollar sale rate, as text with a dot, e.g. "505.20".
        /// </summary>
        public Task<Reply<string>> GetExchangeRateBCCR()
        {
            return ServiceClient.Get<Reply<string>>("Moneda/GetExchangeRateBCCR", Token, new { cia_id = Cia_id });
        }
    }
}
