using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Economic activity of the company or of the catalogue, and the client for the company's
    /// activity calls; cached as "Codeactivity".
    /// </summary>
    public class CodeActivity
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        public string codigo { get; set; }
        public string nombre { get; set; }
        public string descripcion { get; set; }
        public int buttonID { get; set; }
        /// <summary>
        /// The catalogue entry of a company activity.
        /// </summary>
        public ActivityEconomic gen_actividadesEconomicas { get; set; }

        /// <summary>
        /// Catalogue entry named by a company activity.
        /// </summary>
        public class ActivityEconomic
        {
            public string codigo { get; set; }
            public string nombre { get; set; }
        }

        /// <summary>
        /// One page of the activity catalogue whose code or name contains busqueda.
        /// </summary>
        public Task<Reply<List<CodeActivity>>> GetActivitiesPaging(string busqueda, int cantidad, int indice)
        {
            return ServiceClient.Get<Reply<List<CodeActivity>>>("CodeActivity/GetActivitiesPaging", Token, new { cia_id = Cia_id, busqueda, cantidad, indice });
        }

        /// <summary>
        /// The company's activities.
        /// </summary>
        public Task<Reply<List<CodeActivity>>> GetActivitiesEconomics()
        {
            return ServiceClient.Get<Reply<List<CodeActivity>>>("CodeActivity/GetActivitiesEconomics", Token, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Makes the catalogue activity codigo the company's principal one.
        /// </summary>
        public Task<Reply<bool>> EditCodeActivity(string codigo)
        {
            return ServiceClient.Post<Reply<bool>>("CodeActivity/EditCodeActivity", Token, null, new { cia_id = Cia_id, codigo });
        }

        public Task<Reply<bool>> DeleteActivityEconomic(string codigo)
        {
            return ServiceClient.Post<Reply<bool>>("CodeActivity/DeleteActivityEconomic", Token, null, new { cia_id = Cia_id, codigo });
        }

        /// <summary>
        /// Body [cia_id, ModelAddActivityEconomic]; Msg holds the JSON of a Reply&lt;string&gt;
        /// whose Msg tells whether the activity was added.
        /// </summary>
        public Task<Reply<string>> PostAddActivityEconomic(List<object> data)
        {
            return ServiceClient.Post<Reply<string>>("CodeActivity/PostAddActivityEconomic", Token, data, new { cia_id = Cia_id });
        }
    }
}
