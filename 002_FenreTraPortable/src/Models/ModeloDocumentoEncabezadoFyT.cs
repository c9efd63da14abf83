/*
 * Mirrors the header in ModeloDocumentoEncabezado as a Newtonsoft.Json data object and uses the
 * same keys. It differs in four ways: its lines are ModeloDocumentoDetalleFyT, it adds a list of
 * ModeloInformacionReferenciaAdicionales, exoneracion_fecha_emision is a string and there is an
 * added tipo key. Nothing here computes or checks values, and any key absent from the input leaves
 * the member at its type's default.
 */
using System.Collections.Generic;

namespace FenreTra.Portable.Models
{
    public class ModeloDocumentoEncabezadoFyT
    {
        [Newtonsoft.Json.JsonProperty("moneda_id")]
        public string moneda_id { get; set; }

        [Newtonsoft.Json.JsonProperty("cliente_id")]
        public long cliente_id { get; set; }

        [Newtonsoft.Json.JsonProperty("tipoCambio")]
        public float tipoCambio { get; set; }

        [Newtonsoft.Json.JsonProperty("documentoTipo")]
        public string documentoTipo { get; set; }

        [Newtonsoft.Json.JsonProperty("diasCredito")]
        public int diasCredito { get; set; }

        [Newtonsoft.Json.JsonProperty("clienteNombre")]
        public string clienteNombre { get; set; }

        [Newtonsoft.Json.JsonProperty("clienteIdentificacion")]
        public string clienteIdentificacion { get; set; }

        [Newtonsoft.Json.JsonProperty("clienteIdentificacionTipo")]
        public string clienteIdentificacionTipo { get; set; }

        [Newtonsoft.Json.JsonProperty("clienteTelefono")]
        public string clienteTelefono { get; set; }

        [Newtonsoft.Json.JsonProperty("clienteMovilSms")]
        public string clienteMovilSms { get; set; }

        [Newtonsoft.Json.JsonProperty("clienteDireccion")]
        public string clienteDireccion { get; set; }

        [Newtonsoft.Json.JsonProperty("clienteEmail")]
        public string clienteEmail { get; set; }

        [Newtonsoft.Json.JsonProperty("observacion")]
        public string observacion { get; set; }

        [Newtonsoft.Json.JsonProperty("subTotal")]
        public float subTotal { get; set; }

        [Newtonsoft.Json.JsonProperty("descuento")]
        public float descuento { get; set; }

        [Newtonsoft.Json.JsonProperty("exento")]
        public float exento { get; set; }

        [Newtonsoft.Json.JsonProperty("impuesto")]
        public float impuesto { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_tipo_documento")]
        public string exoneracion_tipo_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_numero_documento")]
        public string exoneracion_numero_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_nombre_institucion")]
        public string exoneracion_nombre_institucion { get; set; }

        /// <summary>
        /// Here the date is a string, so this type does no date parsing or checking, and both null
        /// and an empty string can reach it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("exoneracion_fecha_emision")]
        public string exoneracion_fecha_emision { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_porcentaje_compra")]
        public decimal exoneracion_porcentaje_compra { get; set; }

        /// <summary>
        /// Null unless the JSON carries the key. Each element is a ModeloDocumentoDetalleFyT, so
        /// this list cannot be assigned from a ModeloDocumentoEncabezado's lines without converting
        /// each item.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("doc_FacturaDetalle")]
        public List<ModeloDocumentoDetalleFyT> doc_FacturaDetalle { get; set; }

        /// <summary>
        /// This property has no JsonProperty attribute, so with the default contract resolver
        /// Newtonsoft.Json uses the property name itself as the key. Renaming the property
        /// therefore changes the JSON.
        /// </summary>
        public List<ModeloInformacionReferenciaAdicionales> informacionReferenciaAdicionales { get; set; }

        [Newtonsoft.Json.JsonProperty("usuario_id")]
        public long usuario_id { get; set; }

        [Newtonsoft.Json.JsonProperty("ivaDevuelto")]
        public decimal ivaDevuelto { get; set; }

        [Newtonsoft.Json.JsonProperty("codigoActividad")]
        public string codigoActividad { get; set; }

        /// <summary>
        /// A plain string; this type sets no default or allowed values for it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tipo")]
        public string tipo { get; set; }
    }
}
