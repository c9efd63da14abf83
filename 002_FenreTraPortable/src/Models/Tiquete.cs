using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Electronic ticket as the server lists it (same row fields as Factura), and the client of
    /// the ticket routes.
    /// </summary>
    public class Tiquete
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public long FacturaId { get; set; }
        public long Cliente_id { get; set; }
        public string ClienteNombre { get; set; }
        public string ClienteIdentificacion { get; set; }
        public DateTime FechaRegistro { get; set; }
        public string TotalShow { get; set; }
        public int Estado { get; set; }
        public string NombreEstado { get; set; }
        public string Sucursal_id { get; set; }
        public string Terminal_id { get; set; }
        public string Serie_id { get; set; }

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
