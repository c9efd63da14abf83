namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Stock of a product in a warehouse.
    /// </summary>
    public class Existencias
    {
        /// <summary>
        /// True when there is stock.
        /// </summary>
        public bool mostrar { get; set; }
        public decimal existencias1 { get; set; }
    }
}
