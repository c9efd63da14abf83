using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Electronic ticket as the server lists it: the fields of an invoice (its customer, lines and
    /// payments travel with it to the detail popup and the editors), and the client of the ticket
    /// routes.
    /// </summary>
    public class Tiquete : Factura
    {
        /// <summary>
        /// Tickets registered between the dates; estado 0 is every state, search matches the
        /// number, customer name or identification.
        /// </summary>
        public Task<Reply<List<Tiquete>>> GetListTickets(DateTime dateStart, DateTime dateEnd, int estado, string search)
        {
            return ServiceClient.Get<Reply<List<Tiquete>>>("Tiquete/GetListTickets", Token, new { cia_id = Cia_id, dateStart, dateEnd, estado, search });
        }

        public Task<Reply<bool>> RunPending(Tiquete ticket)
        {
            return ServiceClient.Post<Reply<bool>>("Tiquete/RunPending", Token, new { ticket.Cia_id, ticket.FacturaId });
        }
    }
}
