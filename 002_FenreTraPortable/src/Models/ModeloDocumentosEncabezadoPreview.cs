/*
 * Carries a reduced form of the ModeloDocumentosEncabezado header for Newtonsoft.Json. It adds
 * cia_id and keeps the factura ids, tipo, currency, cliente and total keys and ivaDevuelto. It
 * drops monto_otrosCargos, fechaDocumento, the exoneracion keys and usuario_id. The lines nest as
 * ModeloDocumentosDetalle, the same type as in the full header, so that list can be copied over as
 * is. Under Newtonsoft.Json's default MissingMemberHandling, incoming keys with no member here are
 * skipped.
 */
using System.Collections.Generic;

namespace FenreTra.Portable.Models
{
    public class ModeloDocumentosEncabezadoPreview
    {
        /// <summary>
        /// A string, so it is null rather than 0 when the key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cia_id")]
        public string cia_id { get; set; }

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

        /// <summary>
        /// The totals are float with about seven significant digits, while ivaDevuelto below is
        /// decimal, so combining them needs an explicit cast.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("subTotal")]
        public float subTotal { get; set; }

        [Newtonsoft.Json.JsonProperty("descuento")]
        public float descuento { get; set; }

        [Newtonsoft.Json.JsonProperty("exento")]
        public float exento { get; set; }

        [Newtonsoft.Json.JsonProperty("impuesto")]
        public float impuesto { get; set; }

        /// <summary>
        /// Null unless the JSON has the key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("doc_documentoDetalle")]
        public List<ModeloDocumentosDetalle> doc_documentoDetalle { get; set; }

        /// <summary>
        /// A decimal that is 0 when the key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ivaDevuelto")]
        public decimal ivaDevuelto { get; set; }
    }
}
