namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Exchange rate of one currency for one day.
    /// </summary>
    public class TipoCambioBCCR
    {
        /// <summary>
        /// Sale rate as text with a dot, e.g. "505.20".
        /// </summary>
        public string venta { get; set; }
    }
}
