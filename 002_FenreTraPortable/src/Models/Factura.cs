using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Electronic invoice as the server lists it (also cached as JSON under "Invoices",
    /// "Documents", "dataDocument" and "getInvoice"), and the client of the invoice routes.
    /// </summary>
    public class Factura
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public long FacturaId { get; set; }
        public long facturaEncabezado_id { get; set; }
        /// <summary>
        /// The 50-digit key given by the server at issue.
        /// </summary>
        public string Clave { get; set; }
        public long Cliente_id { get; set; }
        public string ClienteNombre { get; set; }
        public string ClienteIdentificacion { get; set; }
        public string ClienteIdentificacionTipo { get; set; }
        public string ClienteTelefono { get; set; }
        public string ClienteEmail { get; set; }
        public string ClienteDireccion { get; set; }
        public string Moneda_id { get; set; }
        public decimal TipoCambio { get; set; }
        public string Observacion { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Descuento { get; set; }
        public decimal Impuesto { get; set; }
        public decimal monto_otrosCargos { get; set; }
        public decimal Total { get; set; }
        public string TotalShow { get; set; }
        public DateTime FechaRegistro { get; set; }
        public string DocumentoTipo { get; set; }
        /// <summary>
        /// 1 Firmando, 2 Enviando, 4 Hacienda, 5 Aceptado, 6 Rechazado; NombreEstado is its name.
        /// </summary>
        public int Estado { get; set; }
        public string NombreEstado { get; set; }
        /// <summary>
        /// True once a rejected document was reversed (ReverseDocument).
        /// </summary>
        public bool Reversado { get; set; }
        public string Sucursal_id { get; set; }
        public string Terminal_id { get; set; }
        public string Serie_id { get; set; }
        /// <summary>
        /// What a credit invoice still owes (Document.FindDocument).
        /// </summary>
        public decimal Saldo { get; set; }
        public Cliente gen_cliente { get; set; }
        public List<FacturaDetalle> doc_facturaDetalle { get; set; }
        public List<FacturaFormaPago> doc_facturaFormaPago { get; set; }

        /// <summary>
        /// Invoices registered between the dates; estado 0 is every state, ivaCredito keeps the
        /// sales on VAT credit, clienteId and sucursal "0" mean any.
        /// </summary>
        public Task<Reply<List<Factura>>> GetInvoices(DateTime fechaInicio, DateTime fechaFin, int estado, string busqueda, bool ivaCredito, string clienteId, string sucursal)
        {
            return ServiceClient.Get<Reply<List<Factura>>>("Factura/GetInvoices", Token, new { cia_id = Cia_id, fechaInicio, fechaFin, estado, busqueda, ivaCredito, clienteId, sucursal });
        }

        /// <summary>
        /// Moves a pending invoice on to its next state.
        /// </summary>
        public Task<Reply<bool>> runPending(Factura factura)
        {
            return ServiceClient.Post<Reply<bool>>("Factura/runPending", Token, new { factura.Cia_id, factura.FacturaId });
        }

        /// <summary>
        /// Records a rejected invoice or ticket (tipo "FC" or "TQ") as reversed.
        /// </summary>
        public Task<Reply<string>> ReverseDocument(string tipo, long idDocumento)
        {
            return ServiceClient.Post<Reply<string>>("Factura/ReverseDocument", Token, null, new { cia_id = Cia_id, tipo, idDocumento });
        }

        /// <summary>
        /// Issues an invoice from the positional list the invoice page builds.
        /// </summary>
        public Task<Reply<FacturaPostResult>> PostInvoce<T>(T data)
        {
            return ServiceClient.Post<Reply<FacturaPostResult>>("Factura/PostInvoce", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// PDF of an invoice that is not issued yet.
        /// </summary>
        public Task<byte[]> PostPreviewInvoice(List<object> data)
        {
            return ServiceClient.Post<byte[]>("Factura/PostPreviewInvoice", Token, data, new { cia_id = Cia_id });
        }

        public Task<byte[]> GetReportPDFFormat(string emails, long idDocumento, string formato, string serie, string sucursal, string terminal, bool enviarCorreo)
        {
            return ServiceClient.GetBytes("Factura/GetReportPDFFormat", Token, new { cia_id = Cia_id, emails, idDocumento, formato, serie, sucursal, terminal, enviarCorreo });
        }

        /// <summary>
        /// The XML of an invoice, ticket or note (tipo FC, TQ, NC, ND), or Hacienda's answer to it.
        /// </summary>
        public Task<byte[]> GetXML(string tipo, long idDocumento, bool respuesta)
        {
            return ServiceClient.GetBytes("Factura/GetXML", Token, new { cia_id = Cia_id, tipo, idDocumento, respuesta });
        }

        /// <summary>
        /// The invoice or ticket (tipo "FC" or "TQ") as printer text in Windows-1252.
        /// </summary>
        public Task<byte[]> GetReportPDFFormatPrint(long cia, string sucursal, string terminal, string serie, long encabezadoFactura_id, string tipo)
        {
            return ServiceClient.GetBytes("Factura/GetReportPDFFormatPrint", Token, new { cia, sucursal, terminal, serie, encabezadoFactura_id, tipo });
        }
    }
}
