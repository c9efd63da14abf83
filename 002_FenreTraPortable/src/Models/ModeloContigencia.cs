/*
 * Holds the contingency reference of an invoice as five strings, each named in the JSON by a
 * JsonProperty attribute that matches its property name.
 */
namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Contingency reference sent with an invoice.
    /// </summary>
    public class ModeloContigencia
    {
        [Newtonsoft.Json.JsonProperty("numero")]
        public string numero { get; set; }

        /// <summary>
        /// Text, so the date format is whatever the caller writes.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fecha")]
        public string fecha { get; set; }

        [Newtonsoft.Json.JsonProperty("tipoContingencia")]
        public string tipoContingencia { get; set; }

        [Newtonsoft.Json.JsonProperty("codigo")]
        public string codigo { get; set; }

        [Newtonsoft.Json.JsonProperty("razon")]
        public string razon { get; set; }
    }
}
