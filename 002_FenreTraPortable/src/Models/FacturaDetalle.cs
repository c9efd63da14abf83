using System.Collections.Generic;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Line of a stored invoice (Factura.doc_facturaDetalle).
    /// </summary>
    public class FacturaDetalle : DocumentoDetalle
    {
        public List<doc_documentoImpuesto> doc_facturaImpuesto { get; set; }
    }
}
