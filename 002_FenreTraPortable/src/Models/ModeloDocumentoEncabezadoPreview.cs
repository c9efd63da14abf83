/*
 * Carries a reduced header as a Newtonsoft.Json data object: cia_id first, then the currency,
 * cliente and total keys of ModeloDocumentoEncabezado, with lines of type ModeloDocumentoDetalle.
 * It has no exoneracion, usuario_id, ivaDevuelto or codigoActividad keys, and under
 * Newtonsoft.Json's default MissingMemberHandling such keys in incoming JSON are skipped rather
 * than causing a failure.
 */
using System.Collections.Generic;

namespace FenreTra.Portable.Models
{
    public class ModeloDocumentoEncabezadoPreview
    {
        /// <summary>
        /// cia_id is a string, so unlike cliente_id it is null, not 0, when the key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cia_id")]
        public string cia_id { get; set; }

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

        /// <summary>
        /// The totals are float with about seven significant digits, so copying them from a decimal
        /// needs an explicit cast.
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
        [Newtonsoft.Json.JsonProperty("doc_FacturaDetalle")]
        public List<ModeloDocumentoDetalle> doc_FacturaDetalle { get; set; }
    }
}
