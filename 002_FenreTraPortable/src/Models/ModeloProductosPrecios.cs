namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Price of a product in a price list, posted by PostAddProductPrice and
    /// PostUpdateProductPrice.
    /// </summary>
    public class ModeloProductosPrecios
    {
        public long precio_id { get; set; }
        public long producto_id { get; set; }
        public decimal precio { get; set; }
    }
}
