using System;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Extra reference of an FyT invoice header, e.g. the invoice whose VAT on credit it pays.
    /// </summary>
    public class ModeloInformacionReferenciaAdicionales
    {
        [Newtonsoft.Json.JsonProperty("numero")]
        public string numero { get; set; }

        /// <summary>
        /// A DateTime, unlike the string fecha of ModeloContigencia.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fecha")]
        public DateTime fecha { get; set; }

        [Newtonsoft.Json.JsonProperty("tipoContingencia")]
        public string tipoContingencia { get; set; }

        [Newtonsoft.Json.JsonProperty("razon")]
        public string razon { get; set; }

        [Newtonsoft.Json.JsonProperty("codigo")]
        public string codigo { get; set; }
    }
}
