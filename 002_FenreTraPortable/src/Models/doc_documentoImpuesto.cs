namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Tax of a stored invoice or quote line, with the catalog tax it refers to.
    /// </summary>
    public class doc_documentoImpuesto
    {
        public long impuesto_id { get; set; }
        public decimal monto { get; set; }
        public decimal monto_exonerado { get; set; }
        public Impuestos gen_impuesto { get; set; }
    }
}
