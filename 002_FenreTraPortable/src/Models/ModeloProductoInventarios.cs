/*
 * Carries a product to the inventory system without JsonProperty attributes, so its wire names
 * follow the serializer's settings.
 */
namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Catalogue product sent to the inventory system by AgregarProducto.
    /// </summary>
    public class ModeloProductoInventarios
    {
        public long cia_id { get; set; }
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string costo_UV { get; set; }
        public decimal costo_UP { get; set; }
        public string costo_Inicial { get; set; }
        /// <summary>
        /// Text, while Familia.id_Familia is a long, so the id must be converted before it is sent.
        /// </summary>
        public string id_Familia { get; set; }
        public string id_Subfamilia { get; set; }
        public decimal precio_Compra { get; set; }
        public decimal precio_Venta { get; set; }
        public int impuestoVentas { get; set; }
    }
}
