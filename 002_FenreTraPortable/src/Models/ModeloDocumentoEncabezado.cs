/*
 * Holds one document header as a Newtonsoft.Json data object, with no logic or validation. Each
 * JsonProperty attribute fixes the JSON key a property is read from and written to, so renaming a
 * C# property keeps the wire format but editing an attribute string changes it. The lines nest in
 * doc_FacturaDetalle, so one instance serializes to one JSON object with an embedded array. Keys
 * absent from incoming JSON leave value types at zero and reference types at null.
 */
using System;
using System.Collections.Generic;

namespace FenreTra.Portable.Models
{
    public class ModeloDocumentoEncabezado
    {
        [Newtonsoft.Json.JsonProperty("moneda_id")]
        public string moneda_id { get; set; }

        /// <summary>
        /// A long defaults to 0, so a payload without cliente_id cannot be told apart from one that
        /// sends 0.
        /// </summary>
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

        /// <summary>
        /// The amounts and tipoCambio are float, which holds about seven significant digits, so
        /// 1234567.89 is kept as roughly 1234568. Moving a value between these and the decimal
        /// members below needs an explicit cast in either direction.
        /// </summary>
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
        /// Nullable, so a missing or null key leaves null instead of DateTime.MinValue.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("exoneracion_fecha_emision")]
        public DateTime? exoneracion_fecha_emision { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_porcentaje_compra")]
        public decimal exoneracion_porcentaje_compra { get; set; }

        /// <summary>
        /// Stays null unless the JSON carries this key, so code walking the lines has to allow for
        /// null as well as an empty list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("doc_FacturaDetalle")]
        public List<ModeloDocumentoDetalle> doc_FacturaDetalle { get; set; }

        [Newtonsoft.Json.JsonProperty("usuario_id")]
        public long usuario_id { get; set; }

        [Newtonsoft.Json.JsonProperty("ivaDevuelto")]
        public decimal ivaDevuelto { get; set; }

        [Newtonsoft.Json.JsonProperty("codigoActividad")]
        public string codigoActividad { get; set; }
    }
}
