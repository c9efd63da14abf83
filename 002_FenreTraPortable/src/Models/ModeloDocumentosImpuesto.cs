/*
 * Holds one impuesto entry of a ModeloDocumentosDetalle line for Newtonsoft.Json, adding a string
 * impuestoTipo_id to the id, amounts and codigo.
 */
namespace FenreTra.Portable.Models
{
    public class ModeloDocumentosImpuesto
    {
        [Newtonsoft.Json.JsonProperty("impuesto_id")]
        public long impuesto_id { get; set; }

        /// <summary>
        /// Float amounts that are 0 when the key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("monto")]
        public float monto { get; set; }

        [Newtonsoft.Json.JsonProperty("codigo")]
        public string codigo { get; set; }

        [Newtonsoft.Json.JsonProperty("impuestoTipo_id")]
        public string impuestoTipo_id { get; set; }

        [Newtonsoft.Json.JsonProperty("monto_exonerado")]
        public float monto_exonerado { get; set; }
    }
}
