/*
 * Models one line of a document for Newtonsoft.Json: the product and unidad ids, price, quantity,
 * discount and exoneracion data. It also holds a nested list of ModeloDocumentosImpuesto and a
 * ModeloDocumentoDetalleProducto under gen_producto, so one line serializes to an object holding
 * an array and a sub-object.
 */
using System.Collections.Generic;

namespace FenreTra.Portable.Models
{
    public class ModeloDocumentosDetalle
    {
        [Newtonsoft.Json.JsonProperty("producto_id")]
        public long producto_id { get; set; }

        [Newtonsoft.Json.JsonProperty("unidad_id")]
        public int unidad_id { get; set; }

        /// <summary>
        /// precio is float while cantidad is decimal, so multiplying them needs an explicit cast to
        /// one type first, for example (decimal)precio * cantidad.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("precio")]
        public float precio { get; set; }

        [Newtonsoft.Json.JsonProperty("cantidad")]
        public decimal cantidad { get; set; }

        [Newtonsoft.Json.JsonProperty("nombre")]
        public string nombre { get; set; }

        [Newtonsoft.Json.JsonProperty("descripcion")]
        public string descripcion { get; set; }

        [Newtonsoft.Json.JsonProperty("descuento")]
        public float descuento { get; set; }

        [Newtonsoft.Json.JsonProperty("descuentoDescripcion")]
        public string descuentoDescripcion { get; set; }

        [Newtonsoft.Json.JsonProperty("exento")]
        public float exento { get; set; }

        /// <summary>
        /// A decimal stored as given; this type does not check its range.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("porcentajeExoneracion")]
        public decimal porcentajeExoneracion { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_tipo_documento")]
        public string exoneracion_tipo_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_numero_documento")]
        public string exoneracion_numero_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_nombre_institucion")]
        public string exoneracion_nombre_institucion { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_fecha_emision")]
        public string exoneracion_fecha_emision { get; set; }

        /// <summary>
        /// Null unless the JSON has the key, and the same holds for gen_producto below.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("doc_documentoImpuesto")]
        public List<ModeloDocumentosImpuesto> doc_documentoImpuesto { get; set; }

        [Newtonsoft.Json.JsonProperty("gen_producto")]
        public ModeloDocumentoDetalleProducto gen_producto { get; set; }
    }
}
