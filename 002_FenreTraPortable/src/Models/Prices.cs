using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Price list, or the price of a product in a price list; also the client for the price
    /// calls.
    /// </summary>
    public class Prices
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        public long precio_id { get; set; }
        public long producto_id { get; set; }
        /// <summary>
        /// Name of the list, or of the product for a product price.
        /// </summary>
        public string nombre { get; set; }
        public string moneda_id { get; set; }
        public decimal precio { get; set; }
        /// <summary>
        /// Price with its currency for display, e.g. "CRC 1,500.00".
        /// </summary>
        public string PrecioShow { get; set; }
        public int buttonID { get; set; }

        /// <summary>
        /// One page of price lists whose name contains busqueda.
        /// </summary>
        public Task<Reply<List<Prices>>> GetListPrices(string busqueda, int cantidad, int indice)
        {
            return ServiceClient.Get<Reply<List<Prices>>>("Prices/GetListPrices", Token, new { cia_id = Cia_id, busqueda, cantidad, indice });
        }

        /// <summary>
        /// One page of the products of price list precio_id whose name contains busqueda.
        /// </summary>
        public Task<Reply<List<Prices>>> GetListProductsPrices(string busqueda, int cantidad, int indice, long precio_id)
        {
            return ServiceClient.Get<Reply<List<Prices>>>("Prices/GetListProductsPrices", Token, new { cia_id = Cia_id, busqueda, cantidad, indice, precio_id });
        }

        /// <summary>
        /// Body [cia_id, ModeloPrecios].
        /// </summary>
        public Task<Reply<bool>> PostNewPrice(List<object> data)
        {
            return ServiceClient.Post<Reply<bool>>("Prices/PostNewPrice", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Body [cia_id, ModeloPrecios].
        /// </summary>
        public Task<Reply<bool>> PostEditPrice(List<object> data)
        {
            return ServiceClient.Post<Reply<bool>>("Prices/PostEditPrice", Token, data, new { cia_id = Cia_id });
        }

        public Task<Reply<bool>> DeletePrice(long precio_id)
        {
            return ServiceClient.Post<Reply<bool>>("Prices/DeletePrice", Token, null, new { cia_id = Cia_id, precio_id });
        }

        /// <summary>
        /// Body [cia_id, ModeloProductosPrecios].
        /// </summary>
        public Task<Reply<bool>> PostAddProductPrice<T>(T data)
        {
            return ServiceClient.Post<Reply<bool>>("Prices/PostAddProductPrice", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Body [cia_id, ModeloProductosPrecios].
        /// </summary>
        public Task<Reply<bool>> PostUpdateProductPrice<T>(T data)
        {
            return ServiceClient.Post<Reply<bool>>("Prices/PostUpdateProductPrice", Token, data, new { cia_id = Cia_id });
        }

        public Task<Reply<bool>> DeleteProductPrice(long precio_id, long producto_id)
        {
            return ServiceClient.Post<Reply<bool>>("Prices/DeleteProductPrice", Token, null, new { cia_id = Cia_id, precio_id, producto_id });
        }
    }
}
