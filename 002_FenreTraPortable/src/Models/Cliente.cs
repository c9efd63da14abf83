using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Customer of the company, and the client for the customer calls; cached as "datosCliente".
    /// </summary>
    public class Cliente
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        public long Cliente_id { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        public string identificacionTipo { get; set; }
        public string identificacion { get; set; }
        public string telefonos { get; set; }
        public string email { get; set; }
        public string direccion { get; set; }
        public decimal descuento { get; set; }
        public long? precio_id { get; set; }
        public bool estado { get; set; }
        /// <summary>
        /// "Activo" or "Inactivo", for the list.
        /// </summary>
        public string tipoEstado { get; set; }
        /// <summary>
        /// Position of the row in its page; the contacts icon's ClassId.
        /// </summary>
        public int button1ID { get; set; }
        public string exoneracion_tipo_documento { get; set; }
        public string exoneracion_numero_documento { get; set; }
        public string exoneracion_nombre_institucion { get; set; }
        public string exoneracion_nombre_institucion_codigo { get; set; }
        /// <summary>
        /// Text, e.g. "2024/01/15 0:00:00".
        /// </summary>
        public string exoneracion_fecha_emision { get; set; }
        /// <summary>
        /// Text, e.g. "13.0"; "0.0" means no exoneration.
        /// </summary>
        public string exoneracion_porcentaje_compra { get; set; }

        /// <summary>
        /// Every customer of the company.
        /// </summary>
        public Task<List<Cliente>> GetClientes()
        {
            return ServiceClient.Get<List<Cliente>>("Cliente/GetClientes", Token, new { cia_id = Cia_id });
        }

        public Task<Cliente> GetOne(long cliente_id)
        {
            return ServiceClient.Get<Cliente>("Cliente/GetOne", Token, new { cia_id = Cia_id, cliente_id });
        }

        /// <summary>
        /// One page of customers whose name, code or id contains busqueda; estado 1 active only,
        /// 0 inactive only, any other value (100) all.
        /// </summary>
        public Task<Reply<List<Cliente>>> GetCustomersPaging(string busqueda, int cantidad, int indice, int estado)
        {
            return ServiceClient.Get<Reply<List<Cliente>>>("Cliente/GetCustomersPaging", Token, new { cia_id = Cia_id, busqueda, cantidad, indice, estado });
        }

        /// <summary>
        /// Creates a customer (cliente_Id 0); Ok false with Msg when the code or id is taken.
        /// </summary>
        public Task<Reply<bool>> PostNewCustomer(ModeloEditarCliente data)
        {
            return ServiceClient.Post<Reply<bool>>("Cliente/PostNewCustomer", Token, data, new { cia_id = Cia_id });
        }

        public Task<Reply<bool>> PostEditCustomer(ModeloEditarCliente data)
        {
            return ServiceClient.Post<Reply<bool>>("Cliente/PostEditCustomer", Token, data, new { cia_id = Cia_id });
        }

        public Task<Reply<bool>> ActivateCustomer(long cliente_id)
        {
            return ServiceClient.Post<Reply<bool>>("Cliente/ActivateCustomer", Token, null, new { cia_id = Cia_id, cliente_id });
        }

        /// <summary>
        /// Deletes a customer that no document names, otherwise inactivates it: Obj true when
        /// deleted, false when inactivated.
        /// </summary>
        public Task<Reply<bool>> DeleteCustomer(long cliente_id)
        {
            return ServiceClient.Post<Reply<bool>>("Cliente/DeleteCustomer", Token, null, new { cia_id = Cia_id, cliente_id });
        }

        /// <summary>
        /// The exoneration with that document number (exoneracion_* filled); Ok false when unknown.
        /// </summary>
        public Task<Reply<Cliente>> GetExoneration(string numeroDocumento)
        {
            return ServiceClient.Get<Reply<Cliente>>("Cliente/GetExoneration", Token, new { numeroDocumento });
        }
    }
}
