namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Product of the inventory system, with the currency it is brought into the catalogue in.
    /// </summary>
    public class ProductoMoneda
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public decimal precio_Venta { get; set; }
        public string moneda { get; set; }
        public int button1ID { get; set; }
    }
}
