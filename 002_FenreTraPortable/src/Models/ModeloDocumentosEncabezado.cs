/*
 * Models a fuller document header for Newtonsoft.Json than ModeloDocumentoEncabezado. Besides the
 * currency, cliente, total and exoneracion keys, it carries the factura sucursal, terminal and
 * serie ids, facturaEncabezado_id, facturaTipo, tipo, monto_otrosCargos and fechaDocumento. Its
 * lines nest as ModeloDocumentosDetalle under doc_documentoDetalle rather than doc_FacturaDetalle.
 * A JsonProperty attribute fixes every key, and the type holds data only, with no checks.
 */
using System;
using System.Collections.Generic;

namespace FenreTra.Portable.Models
{
    public class ModeloDocumentosEncabezado
    {
        /// <summary>
        /// The sucursal, terminal and serie ids are strings, so a value such as 001 keeps its
        /// leading zeros, which a numeric type would drop.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("factura_sucursal_id")]
        public string factura_sucursal_id { get; set; }

        [Newtonsoft.Json.JsonProperty("factura_terminal_id")]
        public string factura_terminal_id { get; set; }

        [Newtonsoft.Json.JsonProperty("factura_serie_id")]
        public string factura_serie_id { get; set; }

        /// <summary>
        /// A long that is 0 when the key is absent, so an absent key and an explicit 0 look alike.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("facturaEncabezado_id")]
        public long facturaEncabezado_id { get; set; }

        [Newtonsoft.Json.JsonProperty("facturaTipo")]
        public string facturaTipo { get; set; }

        [Newtonsoft.Json.JsonProperty("tipo")]
        public string tipo { get; set; }

        [Newtonsoft.Json.JsonProperty("moneda_id")]
        public string moneda_id { get; set; }

        [Newtonsoft.Json.JsonProperty("cliente_id")]
        public long cliente_id { get; set; }

        [Newtonsoft.Json.JsonProperty("documentoTipo")]
        public string documentoTipo { get; set; }

        [Newtonsoft.Json.JsonProperty("tipoCambio")]
        public float tipoCambio { get; set; }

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

        /// <summary>
        /// monto_otrosCargos is decimal while the other totals are float, so adding it to them
        /// needs an explicit cast, for example (decimal)subTotal + monto_otrosCargos.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("monto_otrosCargos")]
        public decimal monto_otrosCargos { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so a payload without fechaDocumento leaves DateTime.MinValue
        /// rather than null, and a JSON null here makes Newtonsoft.Json throw during
        /// deserialization.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fechaDocumento")]
        public DateTime fechaDocumento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_tipo_documento")]
        public string exoneracion_tipo_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_numero_documento")]
        public string exoneracion_numero_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_nombre_institucion")]
        public string exoneracion_nombre_institucion { get; set; }

        /// <summary>
        /// Kept as a string, unlike the DateTime? in ModeloDocumentoEncabezado, so the two headers
        /// cannot share this value without converting it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("exoneracion_fecha_emision")]
        public string exoneracion_fecha_emision { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_porcentaje_compra")]
        public decimal exoneracion_porcentaje_compra { get; set; }

        /// <summary>
        /// Null unless the JSON has the key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("doc_documentoDetalle")]
        public List<ModeloDocumentosDetalle> doc_documentoDetalle { get; set; }

        [Newtonsoft.Json.JsonProperty("usuario_id")]
        public long usuario_id { get; set; }

        [Newtonsoft.Json.JsonProperty("ivaDevuelto")]
        public decimal ivaDevuelto { get; set; }
    }
}
