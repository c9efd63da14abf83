using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Credit note ("NC"), debit note ("ND") or receipt ("RC") as the server lists it (cached as
    /// JSON under "Documents", "DocumentsNote" and "dataDocument"), and the client of their routes.
    /// </summary>
    public class Document
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public long documentoId { get; set; }
        /// <summary>
        /// The invoice the document refers to.
        /// </summary>
        public long facturaId { get; set; }
        public long cliente_id { get; set; }
        public string ClienteNombre { get; set; }
        public string ClienteIdentificacion { get; set; }
        public string Tipo { get; set; }
        public int Estado { get; set; }
        public string NombreEstado { get; set; }
        /// <summary>
        /// Receipts only: true once the receipt was voided (AnularRecibo).
        /// </summary>
        public bool anulado { get; set; }
        /// <summary>
        /// Notes only: true once a rejected note was reversed (ReverseDocument).
        /// </summary>
        public bool Reversado { get; set; }
        public DateTime fechaRegistro { get; set; }
        public string TotalShow { get; set; }
        public string TotalReciboShow { get; set; }
        public string Sucursal_id { get; set; }
        public string Terminal_id { get; set; }
        public string Serie_id { get; set; }

        /// <summary>
        /// Documents of one type registered between the dates; estado 0 is every state,
        /// numeroDocumento 0 is every number.
        /// </summary>
        public Task<Reply<List<Document>>> GetDocuments(DateTime inicio, DateTime fin, string tipo, int estado, long numeroDocumento)
        {
            return ServiceClient.Get<Reply<List<Document>>>("Document/GetDocuments", Token, new { cia_id = Cia_id, inicio, fin, tipo, estado, numeroDocumento });
        }

        public Task<Reply<bool>> RunPending(Document doc)
        {
            return ServiceClient.Post<Reply<bool>>("Document/RunPending", Token, new { doc.Cia_id, doc.documentoId });
        }

        /// <summary>
        /// Voids a receipt.
        /// </summary>
        public Task<Reply<string>> AnularRecibo(long documentoId, string serie, string sucursal, string terminal)
        {
            return ServiceClient.Post<Reply<string>>("Document/AnularRecibo", Token, null, new { cia_id = Cia_id, documentoId, serie, sucursal, terminal });
        }

        /// <summary>
        /// Records a rejected note as reversed.
        /// </summary>
        public Task<Reply<string>> ReverseDocument(long documentoId)
        {
            return ServiceClient.Post<Reply<string>>("Document/ReverseDocument", Token, null, new { cia_id = Cia_id, documentoId });
        }

        /// <summary>
        /// The issued invoice or ticket (tipoDocumento "FC" or "TQ") with that id, consecutive number or
        /// key, for a note or receipt of type tipo; Ok false with Msg when there is none.
        /// </summary>
        public Task<Reply<Factura>> FindDocument(string tipo, string tipoDocumento, string numero)
        {
            return ServiceClient.Get<Reply<Factura>>("Document/FindDocument", Token, new { cia_id = Cia_id, tipo, tipoDocumento, numero });
        }

        /// <summary>
        /// Issues a credit or debit note (encabezado.tipo "NC" or "ND").
        /// </summary>
        public Task<Reply<Document>> PostDocument(ModeloDocumentosEncabezado encabezado, ModeloFormaDePago formaPago)
        {
            return ServiceClient.Post<Reply<Document>>("Document/PostDocument", Token, new { encabezado, formaPago }, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Registers a payment of monto against the balance of the credit invoice facturaId.
        /// </summary>
        public Task<Reply<Document>> PostReceipt(long facturaId, decimal monto, string formaPago_id, string observacion)
        {
            return ServiceClient.Post<Reply<Document>>("Document/PostReceipt", Token, new { facturaId, monto, formaPago_id, observacion }, new { cia_id = Cia_id });
        }

        public Task<byte[]> GetReportPDFFormat(string emails, long documentoId, string formato, string serie, string sucursal, string terminal, string tipo, bool enviarCorreo)
        {
            return ServiceClient.GetBytes("Document/GetReportPDFFormat", Token, new { cia_id = Cia_id, emails, documentoId, formato, serie, sucursal, terminal, tipo, enviarCorreo });
        }

        /// <summary>
        /// A note, receipt or quote (tipo "NC", "ND", "RC" or "PF") as printer text in Windows-1252.
        /// </summary>
        public Task<byte[]> GetReportPDFDocumentFormatPrint(long cia, string sucursal, string terminal, string serie, long encabezado_id, string tipo)
        {
            return ServiceClient.GetBytes("Document/GetReportPDFDocumentFormatPrint", Token, new { cia, sucursal, terminal, serie, encabezado_id, tipo });
        }
    }
}
