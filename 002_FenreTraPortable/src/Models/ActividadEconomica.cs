using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Client for the economic-activity lists.
    /// </summary>
    public class ActividadEconomica
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// The company's activities, the principal one labelled "Actividad Principal".
        /// </summary>
        public Task<List<gen_actividadesEconomicas>> GetActividadEconomica()
        {
            return ServiceClient.Get<List<gen_actividadesEconomicas>>("ActividadEconomica/GetActividadEconomica", Token, new { cia_id = Cia_id });
        }

        /// <summary>
        /// One page of the activity catalogue whose code or name contains busqueda.
        /// </summary>
        public Task<Reply<List<gen_actividadesEconomicas>>> GetListActivityEconomic(string busqueda, int cantidad, int indice)
        {
            return ServiceClient.Get<Reply<List<gen_actividadesEconomicas>>>("ActividadEconomica/GetListActivityEconomic", Token, new { cia_id = Cia_id, busqueda, cantidad, indice });
        }
    }
}
