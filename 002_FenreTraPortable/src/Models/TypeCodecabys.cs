namespace FenreTra.Portable.Models
{
    /// <summary>
    /// CABYS category of the pickers, or a chosen CABYS code (cached as "Codecabys").
    /// </summary>
    public class TypeCodecabys
    {
        /// <summary>
        /// Level of the category ("1", "2"); "" for the "Todos" entry.
        /// </summary>
        public string categoria { get; set; }
        public string codigo { get; set; }
        public string descripcion { get; set; }
    }
}
