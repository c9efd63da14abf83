using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Product of the catalogue and, in the document editor, one document line (cached as
    /// "listaProductosDocumento"); also the client for the product, product-tax and CABYS calls.
    /// </summary>
    public class Producto
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// Text here, a number in Prices and the document lines.
        /// </summary>
        public string producto_id { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// CABYS code.
        /// </summary>
        public string segundo_codigo { get; set; }
        /// <summary>
        /// Economic activity code of the product.
        /// </summary>
        public string codigoActividad { get; set; }
        public int unidad_id { get; set; }
        /// <summary>
        /// Code type (01 vendor, 02 buyer, 03 industry, 04 internal, 99 other).
        /// </summary>
        public string tipo { get; set; }
        public string moneda_id { get; set; }
        public bool esServicio { get; set; }
        public bool estado { get; set; }
        /// <summary>
        /// "Activo" or "Inactivo", for the list.
        /// </summary>
        public string tipoEstado { get; set; }
        /// <summary>
        /// Position of the row in its page; the ClassId of the row's icons.
        /// </summary>
        public int button1ID { get; set; }

        public long cantidad { get; set; }
        public decimal precio { get; set; }
        public decimal precioOriginal { get; set; }
        public decimal precioShow { get; set; }
        public decimal regaliaPrecio { get; set; }
        public decimal descuento { get; set; }
        public decimal descuentoPorcentaje { get; set; }
        public decimal total { get; set; }
        public decimal totalShow { get; set; }
        public decimal lineaSubTotal { get; set; }
        public decimal lineaTotal { get; set; }
        public decimal lineadescuento { get; set; }
        public decimal lineaimpuesto { get; set; }
        public decimal lineaimpuestoEspecial { get; set; }
        public decimal lineaivadevuelto { get; set; }
        public decimal monto_exonerado { get; set; }
        public bool regalia { get; set; }
        public bool ivai { get; set; }

        /// <summary>
        /// Main tax, as text ("0" for none).
        /// </summary>
        public string impuesto_id { get; set; }
        public string impuestoTipo_id { get; set; }
        public string codigoImpuesto { get; set; }
        /// <summary>
        /// Tax rate as text, e.g. "13".
        /// </summary>
        public string montoImpuesto { get; set; }
        public string impuestoEspecial_id { get; set; }
        public string codigoImpuestoEspecial { get; set; }
        public decimal? cantidadUnidadMedida { get; set; }
        public decimal? impuestoUnidad { get; set; }
        public decimal? porcentaje { get; set; }
        public decimal? proporcion { get; set; }
        public decimal? volumenUnidadConsumo { get; set; }

        /// <summary>
        /// "Producto", "Cliente" or "Personalizado".
        /// </summary>
        public string exoneracion_selecionada { get; set; }
        public string exoneracion_tipo_documento { get; set; }
        public string exoneracion_numero_documento { get; set; }
        public string exoneracion_nombre_institucion { get; set; }
        public string exoneracion_nombre_institucion_codigo { get; set; }
        public string exoneracion_fecha_emision { get; set; }
        public string exoneracion_porcentaje_compra { get; set; }
        public string exoneracion_articulo { get; set; }
        public string exoneracion_inciso { get; set; }
        /// <summary>
        /// Product exoneration percentage as text, e.g. "13.0".
        /// </summary>
        public string porcentajeExoneracion { get; set; }
        public string registroMedicamento { get; set; }
        public string formaFarmaceutica { get; set; }

        public Task<List<Producto>> GetProducts()
        {
            return ServiceClient.Get<List<Producto>>("Producto/GetProducts", Token, new { cia_id = Cia_id });
        }

        /// <summary>
        /// One page of products whose name or code contains busqueda; estado 1 active only, 0
        /// inactive only, any other value (100) all.
        /// </summary>
        public Task<Reply<List<Producto>>> GetProductsPaging(string busqueda, int cantidad, int indice, int estado)
        {
            return ServiceClient.Get<Reply<List<Producto>>>("Producto/GetProductsPaging", Token, new { cia_id = Cia_id, busqueda, cantidad, indice, estado });
        }

        /// <summary>
        /// One page of active products; incluirInactivos true adds the inactive ones.
        /// </summary>
        public Task<Reply<List<Producto>>> GetProductsPagingActive(string busqueda, int cantidad, int indice, bool incluirInactivos)
        {
            return ServiceClient.Get<Reply<List<Producto>>>("Producto/GetProductsPagingActive", Token, new { cia_id = Cia_id, busqueda, cantidad, indice, incluirInactivos });
        }

        /// <summary>
        /// Creates a product from this shape; Ok false with Msg when the code is taken.
        /// </summary>
        public Task<Reply<bool>> PostNewProduct(Producto data)
        {
            return ServiceClient.Post<Reply<bool>>("Producto/PostNewProduct", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Updates the product data.producto_id with the catalogue fields of data.
        /// </summary>
        public Task<Reply<bool>> PostEditProduct(Producto data)
        {
            return ServiceClient.Post<Reply<bool>>("Producto/PostEditProduct", Token, data, new { cia_id = Cia_id });
        }

        public Task<Reply<bool>> ActivateProduct(string producto_id)
        {
            return ServiceClient.Post<Reply<bool>>("Producto/ActivateProduct", Token, null, new { cia_id = Cia_id, producto_id });
        }

        /// <summary>
        /// Deletes a product that no document or price list names, otherwise inactivates it: Obj
        /// true when deleted, false when inactivated.
        /// </summary>
        public Task<Reply<bool>> DeleteProduct(string producto_id)
        {
            return ServiceClient.Post<Reply<bool>>("Producto/DeleteProduct", Token, null, new { cia_id = Cia_id, producto_id });
        }

        /// <summary>
        /// Units of measure: id is the unidad_id as text, name the symbol and name.
        /// </summary>
        public Task<List<TipoId>> GetUnits()
        {
            return ServiceClient.Get<List<TipoId>>("Producto/GetUnits", Token);
        }

        /// <summary>
        /// The product's taxes (impuesto_id filled).
        /// </summary>
        public Task<List<Impuestos>> GetTaxesProduct(string productId)
        {
            return ServiceClient.Get<List<Impuestos>>("Producto/GetTaxesProduct", Token, new { cia_id = Cia_id, productId });
        }

        /// <summary>
        /// Body [cia_id, [ModeloImpuesto, ModeloAgregarImpuestos...]]: replaces the product's
        /// taxes; Obj "true" or "false".
        /// </summary>
        public Task<Reply<string>> SaveChangesListTaxesProduct<T>(T data)
        {
            return ServiceClient.Post<Reply<string>>("Producto/SaveChangesListTaxesProduct", Token, data, new { cia_id = Cia_id });
        }

        /// <summary>
        /// CABYS categories: categoriaNo "1" the first level, "2" the second level under the
        /// first-level code categoria_id.
        /// </summary>
        public Task<Reply<List<TypeCodecabys>>> GetCategories(string categoria_id, string categoriaNo)
        {
            return ServiceClient.Get<Reply<List<TypeCodecabys>>>("Producto/GetCategories", Token, new { categoria_id, categoriaNo });
        }

        /// <summary>
        /// One page of CABYS codes under category whose code or description contains search.
        /// </summary>
        public Task<Reply<List<CodeCabys>>> GetCodecabysPaging(string search, int cantidad, int indice, string category)
        {
            return ServiceClient.Get<Reply<List<CodeCabys>>>("Producto/GetCodecabysPaging", Token, new { search, cantidad, indice, category });
        }
    }
}
