namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Price list posted by PostNewPrice (precio_id 0) and PostEditPrice.
    /// </summary>
    public class ModeloPrecios
    {
        public long precio_id { get; set; }
        public string nombre { get; set; }
        public string moneda_id { get; set; }
    }
}
