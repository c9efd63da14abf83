/*
 * Describes one impuesto entry of a document line for Newtonsoft.Json, with float amounts and
 * nullable decimal measures.
 */
namespace FenreTra.Portable.Models
{
    public class ModeloDocumentoImpuesto
    {
        [Newtonsoft.Json.JsonProperty("impuesto_id")]
        public long impuesto_id { get; set; }

        [Newtonsoft.Json.JsonProperty("monto")]
        public float monto { get; set; }

        [Newtonsoft.Json.JsonProperty("codigo")]
        public string codigo { get; set; }

        [Newtonsoft.Json.JsonProperty("monto_exonerado")]
        public float monto_exonerado { get; set; }

        /// <summary>
        /// These five members are decimal?, so a missing or null key stays null and can be told
        /// apart from an explicit 0, unlike the float amounts around them.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("CantidadUnidadMedida")]
        public decimal? CantidadUnidadMedida { get; set; }

        [Newtonsoft.Json.JsonProperty("ImpuestoUnidad")]
        public decimal? ImpuestoUnidad { get; set; }

        [Newtonsoft.Json.JsonProperty("Porcentaje")]
        public decimal? Porcentaje { get; set; }

        [Newtonsoft.Json.JsonProperty("Proporcion")]
        public decimal? Proporcion { get; set; }

        [Newtonsoft.Json.JsonProperty("VolumenUnidadConsumo")]
        public decimal? VolumenUnidadConsumo { get; set; }

        /// <summary>
        /// A plain float that defaults to 0 when the key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("montoImpuestoAsumidoEmisorFabrica")]
        public float montoImpuestoAsumidoEmisorFabrica { get; set; }
    }
}
