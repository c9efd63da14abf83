namespace FenreTra.Portable.Models
{
    /// <summary>
    /// CABYS code (goods and services catalogue) with its tax rate.
    /// </summary>
    public class CodeCabys
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// Tax rate as text, e.g. "13%".
        /// </summary>
        public string impuesto { get; set; }
        public int buttonID { get; set; }
    }
}
