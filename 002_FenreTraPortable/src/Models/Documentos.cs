namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Document type offered as a report filter.
    /// </summary>
    public class Documentos
    {
        public string documento_id { get; set; }
        public string nombre { get; set; }
    }
}
