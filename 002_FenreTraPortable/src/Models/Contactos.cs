using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// E-mail contact of a customer, and the client for the contact calls.
    /// </summary>
    public class Contactos
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        public string email { get; set; }
        /// <summary>
        /// Position of the row in the list; the delete icon's ClassId.
        /// </summary>
        public int ButtonID { get; set; }

        public Task<List<Contactos>> GetContacts(string clienteId)
        {
            return ServiceClient.Get<List<Contactos>>("Contactos/GetContacts", Token, new { cia_id = Cia_id, clienteId });
        }

        /// <summary>
        /// Replaces the customer's contacts with the given list (the add and delete of the popup).
        /// </summary>
        public Task<Reply<bool>> PostContacts(string clienteId, List<Contactos> data)
        {
            return ServiceClient.Post<Reply<bool>>("Contactos/PostContacts", Token, data, new { cia_id = Cia_id, clienteId });
        }
    }
}
