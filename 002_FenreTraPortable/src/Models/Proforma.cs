using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Quote as the server sends it (cached as JSON under "Invoices", "dataDocument" and
    /// "getProformaInvoice"); its fields are lower-case but for Total and Estado.
    /// </summary>
    public class Proforma
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public long proformaEncabezado_id { get; set; }
        /// <summary>
        /// True once an invoice was issued from the quote.
        /// </summary>
        public bool? facturado { get; set; }
        public long cliente_id { get; set; }
        public string clienteNombre { get; set; }
        public string clienteIdentificacion { get; set; }
        public string clienteIdentificacionTipo { get; set; }
        public string clienteTelefono { get; set; }
        public string clienteEmail { get; set; }
        public string clienteDireccion { get; set; }
        public string moneda_id { get; set; }
        public decimal tipoCambio { get; set; }
        public string observacion { get; set; }
        public decimal subTotal { get; set; }
        public decimal descuento { get; set; }
        public decimal impuesto { get; set; }
        public decimal monto_otrosCargos { get; set; }
        public decimal Total { get; set; }
        public string TotalShow { get; set; }
        public DateTime fechaRegistro { get; set; }
        public string Estado { get; set; }
        public Cliente gen_cliente { get; set; }
        public List<ProformaDetalle> doc_proformaDetalle { get; set; }
        public List<OtherCharges> doc_proformaOtrosCargos { get; set; }

        /// <summary>
        /// Quotes registered between the dates; estado 0 is every state, busqueda "0" is no filter.
        /// </summary>
        public Task<Reply<List<Proforma>>> GetProformasInvoices(DateTime inicio, DateTime fin, int estado, string busqueda)
        {
            return ServiceClient.Get<Reply<List<Proforma>>>("Proforma/GetProformasInvoices", Token, new { cia_id = Cia_id, inicio, fin, estado, busqueda });
        }

        /// <summary>
        /// One quote with its lines and other charges.
        /// </summary>
        public Task<Reply<Proforma>> GetProformaEditInvoices(long proformaEncabezado_id)
        {
            return ServiceClient.Get<Reply<Proforma>>("Proforma/GetProformaEditInvoices", Token, new { cia_id = Cia_id, proformaEncabezado_id });
        }

        public Task<Reply<string>> deleteProformaInvoices(long proformaEncabezado_id)
        {
            return ServiceClient.Post<Reply<string>>("Proforma/deleteProformaInvoices", Token, null, new { cia_id = Cia_id, proformaEncabezado_id });
        }

        public Task<byte[]> GetReportPDFormat(string emails, string formato, long proformaEncabezado_id)
        {
            return ServiceClient.GetBytes("Proforma/GetReportPDFormat", Token, new { cia_id = Cia_id, emails, formato, proformaEncabezado_id });
        }

        /// <summary>
        /// Saves a new quote; Obj is its id.
        /// </summary>
        public Task<Reply<long>> PostNewProforma(Proforma data)
        {
            return ServiceClient.Post<Reply<long>>("Proforma/PostNewProforma", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Replaces the quote data.proformaEncabezado_id (not invoiced yet) with data.
        /// </summary>
        public Task<Reply<long>> PostEditProforma(Proforma data)
        {
            return ServiceClient.Post<Reply<long>>("Proforma/PostEditProforma", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Marks the quote as invoiced.
        /// </summary>
        public Task<Reply<bool>> GetUpdateStatusProforma(long proformaEncabezado_id)
        {
            return ServiceClient.Post<Reply<bool>>("Proforma/GetUpdateStatusProforma", Token, null, new { cia_id = Cia_id, proformaEncabezado_id });
        }
    }
}
