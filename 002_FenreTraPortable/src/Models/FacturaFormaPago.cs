namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Payment line of a stored invoice (Factura.doc_facturaFormaPago).
    /// </summary>
    public class FacturaFormaPago
    {
        public string formaPago_id { get; set; }
    }
}
