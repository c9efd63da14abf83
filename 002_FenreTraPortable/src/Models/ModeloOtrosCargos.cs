/*
 * Carries one other charge of an invoice, with every field given its JSON name explicitly. It
 * repeats the charge fields of OtherCharges, leaves out their nombreDocumento and ButtonID, and
 * adds cia_id and facturaEncabezado_id.
 */
namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Other charge sent with an invoice.
    /// </summary>
    public class ModeloOtrosCargos
    {
        [Newtonsoft.Json.JsonProperty("cia_id")]
        public long cia_id { get; set; }

        /// <summary>
        /// 0 when sent, as the invoice does not exist yet.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("facturaEncabezado_id")]
        public long facturaEncabezado_id { get; set; }

        [Newtonsoft.Json.JsonProperty("detalle")]
        public string detalle { get; set; }

        [Newtonsoft.Json.JsonProperty("tipoDocumento")]
        public string tipoDocumento { get; set; }

        [Newtonsoft.Json.JsonProperty("tipoDocumentoOtros")]
        public string tipoDocumentoOtros { get; set; }

        /// <summary>
        /// Together with the identification number and type below, identifies a third party on the
        /// charge.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("nombreTercero")]
        public string nombreTercero { get; set; }

        [Newtonsoft.Json.JsonProperty("numeroIdentidadTercero")]
        public string numeroIdentidadTercero { get; set; }

        [Newtonsoft.Json.JsonProperty("tipoIdentificacionTercero")]
        public string tipoIdentificacionTercero { get; set; }

        /// <summary>
        /// Decimal, as is montoCargo, unlike the float monto of ModeloFormaDePago that is also sent
        /// with an invoice.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("porcentaje")]
        public decimal porcentaje { get; set; }

        [Newtonsoft.Json.JsonProperty("montoCargo")]
        public decimal montoCargo { get; set; }
    }
}
