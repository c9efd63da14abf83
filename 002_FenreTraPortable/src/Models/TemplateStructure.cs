namespace FenreTra.Portable.Models
{
    /// <summary>
    /// A PDF template a document type may print with: its server name and its shown name.
    /// </summary>
    public class TemplateStructure
    {
        public string dataBaseName { get; set; }
        public string name { get; set; }
    }
}
