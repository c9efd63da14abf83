/*
 * Describes one invoice line in the shape the FyT headers post, with every field named in the JSON
 * by a JsonProperty attribute. Amounts mix numeric types: precio, regaliaPrecio, descuento and
 * exento are float, while cantidad and porcentajeExoneracion are decimal, so values pass through
 * both binary and decimal arithmetic before they are serialized. Taxes and the CABYS code travel
 * in a nested list and a nested object rather than in flat fields.
 */
using System.Collections.Generic;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Line of the FyT invoice headers: the ModeloDocumentosDetalle fields plus the medicine
    /// fields, the gift price and the line's exoneration detail.
    /// </summary>
    public class ModeloDocumentoDetalleFyT
    {
        [Newtonsoft.Json.JsonProperty("producto_id")]
        public long producto_id { get; set; }

        [Newtonsoft.Json.JsonProperty("unidad_id")]
        public int unidad_id { get; set; }

        [Newtonsoft.Json.JsonProperty("registroMedicamento")]
        public string registroMedicamento { get; set; }

        [Newtonsoft.Json.JsonProperty("formaFarmaceutica")]
        public string formaFarmaceutica { get; set; }

        /// <summary>
        /// 0 on a gift line; regaliaPrecio then carries the reference price.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("precio")]
        public float precio { get; set; }

        [Newtonsoft.Json.JsonProperty("regaliaPrecio")]
        public float regaliaPrecio { get; set; }

        [Newtonsoft.Json.JsonProperty("cantidad")]
        public decimal cantidad { get; set; }

        [Newtonsoft.Json.JsonProperty("nombre")]
        public string nombre { get; set; }

        [Newtonsoft.Json.JsonProperty("descripcion")]
        public string descripcion { get; set; }

        /// <summary>
        /// A float like precio, so it keeps only about seven significant digits and larger amounts
        /// round.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("descuento")]
        public float descuento { get; set; }

        [Newtonsoft.Json.JsonProperty("descuentoDescripcion")]
        public string descuentoDescripcion { get; set; }

        [Newtonsoft.Json.JsonProperty("exento")]
        public float exento { get; set; }

        /// <summary>
        /// A decimal here, whereas DocumentoDetalle keeps the same percentage as a double.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("porcentajeExoneracion")]
        public decimal porcentajeExoneracion { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_tipo_documento")]
        public string exoneracion_tipo_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_numero_documento")]
        public string exoneracion_numero_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_nombre_institucion")]
        public string exoneracion_nombre_institucion { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_nombre_institucion_codigo")]
        public string exoneracion_nombre_institucion_codigo { get; set; }

        /// <summary>
        /// Text, while DocumentoDetalle holds the emission date as a nullable DateTime, so the
        /// caller chooses the date format.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("exoneracion_fecha_emision")]
        public string exoneracion_fecha_emision { get; set; }

        /// <summary>
        /// The amount exonerated, sent as text rather than as a number.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("exoneracion_monto_exoneracion")]
        public string exoneracion_monto_exoneracion { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_articulo")]
        public string exoneracion_articulo { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_inciso")]
        public string exoneracion_inciso { get; set; }

        /// <summary>
        /// Serialized as doc_FacturaImpuesto with a capital F, unlike the doc_facturaImpuesto list
        /// of FacturaDetalle.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("doc_FacturaImpuesto")]
        public List<ModeloDocumentoImpuesto> doc_FacturaImpuesto { get; set; }

        /// <summary>
        /// Holds only the product's segundo_codigo, not the full Producto that DocumentoDetalle
        /// carries.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("gen_producto")]
        public ModeloDocumentoDetalleProducto gen_producto { get; set; }
    }
}
