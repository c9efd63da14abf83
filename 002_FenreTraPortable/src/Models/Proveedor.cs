using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Supplier of the inventory system, and the client for the supplier list of the reports;
    /// cached as "ProviderSelected".
    /// </summary>
    public class Proveedor
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        public long id_Proveedor { get; set; }
        public string nombre { get; set; }
        public string identificacion { get; set; }
        public string email { get; set; }

        public Task<Reply<List<Proveedor>>> GetListProvider()
        {
            return ServiceClient.Get<Reply<List<Proveedor>>>("Proveedor/GetListProvider", Token, new { cia_id = Cia_id });
        }
    }
}
