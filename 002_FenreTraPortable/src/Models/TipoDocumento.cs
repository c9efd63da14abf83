namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Kind of document a note or receipt refers to: "FC" invoice, "TQ" ticket, "99" another document.
    /// </summary>
    public class TipoDocumento
    {
        public string id { get; set; }
        public string descripcion { get; set; }
    }
}
