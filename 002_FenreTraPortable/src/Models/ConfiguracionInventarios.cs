using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Link of the company to the inventory system, and the client for the inventory calls;
    /// cached as "ConfiguracionInventarios". Cia_id is the company the call is about (the
    /// invoicing company, or the stock company for warehouses, families, suppliers and stock).
    /// </summary>
    public class ConfiguracionInventarios
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        public long configuracion_id { get; set; }
        public bool afectaInventarios { get; set; }
        /// <summary>
        /// Company whose stock the documents reduce; null means the company itself.
        /// </summary>
        public long? cia_id_rebaja_existencias { get; set; }
        public long cia_idSincronizar { get; set; }
        public long id_Bodega { get; set; }
        public long id_Proveedor { get; set; }

        /// <summary>
        /// The company's configuration; Ok with Obj null when it has none.
        /// </summary>
        public Task<Reply<ConfiguracionInventarios>> GetConfiguracionInventarios()
        {
            return ServiceClient.Get<Reply<ConfiguracionInventarios>>("ConfiguracionInventarios/GetConfiguracionInventarios", Token, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Body [cia_id, ConfiguracionInventarios].
        /// </summary>
        public Task<Reply<bool>> Agregar(List<object> data)
        {
            return ServiceClient.Post<Reply<bool>>("ConfiguracionInventarios/Agregar", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Body [cia_id, ConfiguracionInventarios].
        /// </summary>
        public Task<Reply<bool>> Actualizar(List<object> data)
        {
            return ServiceClient.Post<Reply<bool>>("ConfiguracionInventarios/Actualizar", Token, data, new { cia_id = Cia_id });
        }

        public Task<Reply<bool>> Eliminar()
        {
            return ServiceClient.Post<Reply<bool>>("ConfiguracionInventarios/Eliminar", Token, null, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Ok true when the inventory holds products with repeated codes (Obj lists them).
        /// </summary>
        public Task<Reply<List<string>>> ObtenerCodigosRepetidos()
        {
            return ServiceClient.Get<Reply<List<string>>>("ConfiguracionInventarios/ObtenerCodigosRepetidos", Token, new { cia_id = Cia_id });
        }

        public Task<Reply<List<Bodega>>> GetBodegas()
        {
            return ServiceClient.Get<Reply<List<Bodega>>>("ConfiguracionInventarios/GetBodegas", Token, new { cia_id = Cia_id });
        }

        public Task<Reply<Proveedor>> GetProveedor(long id_Proveedor)
        {
            return ServiceClient.Get<Reply<Proveedor>>("ConfiguracionInventarios/GetProveedor", Token, new { cia_id = Cia_id, id_Proveedor });
        }

        /// <summary>
        /// One page of suppliers of kind tipo (1 supplier) whose name, id or e-mail contains
        /// busqueda.
        /// </summary>
        public Task<Reply<List<Proveedor>>> GetProvidersPaging(string busqueda, int cantidad, int indice, int tipo)
        {
            return ServiceClient.Get<Reply<List<Proveedor>>>("ConfiguracionInventarios/GetProvidersPaging", Token, new { cia_id = Cia_id, busqueda, cantidad, indice, tipo });
        }

        public Task<Reply<List<Familia>>> GetFamilias()
        {
            return ServiceClient.Get<Reply<List<Familia>>>("ConfiguracionInventarios/GetFamilias", Token, new { cia_id = Cia_id });
        }

        public Task<Reply<List<Subfamilia>>> GetSubFamilias(long id_Familia)
        {
            return ServiceClient.Get<Reply<List<Subfamilia>>>("ConfiguracionInventarios/GetSubFamilias", Token, new { cia_id = Cia_id, id_Familia });
        }

        /// <summary>
        /// Body [cia_id, ModeloProductoInventarios]: adds the product to the inventory of Cia_id.
        /// </summary>
        public Task<Reply<bool>> AgregarProducto<T>(T data)
        {
            return ServiceClient.Post<Reply<bool>>("ConfiguracionInventarios/AgregarProducto", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Products of the inventory that company cia_id draws its stock from.
        /// </summary>
        public Task<Reply<List<ProductoMoneda>>> GetProductosInventarios(long cia_id)
        {
            return ServiceClient.Get<Reply<List<ProductoMoneda>>>("ConfiguracionInventarios/GetProductosInventarios", Token, new { cia_id });
        }

        /// <summary>
        /// Body [cia_id, [ProductoMoneda...]]: creates or updates the catalogue products by code.
        /// </summary>
        public Task<Reply<bool>> SincronizarProductos(List<object> data)
        {
            return ServiceClient.Post<Reply<bool>>("ConfiguracionInventarios/SincronizarProductos", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Body [cia_id, ProductoMoneda].
        /// </summary>
        public Task<Reply<bool>> SincronizarProducto(List<object> data)
        {
            return ServiceClient.Post<Reply<bool>>("ConfiguracionInventarios/SincronizarProducto", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Stock of the product with this code in warehouse id_Bodega of the inventory of Cia_id.
        /// </summary>
        public Task<Reply<Existencias>> GetExistencias(string codigo, long id_Bodega)
        {
            return ServiceClient.Get<Reply<Existencias>>("ConfiguracionInventarios/GetExistencias", Token, new { cia_id = Cia_id, codigo, id_Bodega });
        }
    }
}
