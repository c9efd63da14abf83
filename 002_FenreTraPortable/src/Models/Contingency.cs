using System;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Contingency data entered for the next document; kept as JSON under "datosContingencia".
    /// </summary>
    public class Contingency
    {
        public string number { get; set; }
        /// <summary>
        /// Date and time as text, "yyyy/MM/dd H:mm:ss".
        /// </summary>
        public string date { get; set; }
        public TimeSpan time { get; set; }
        public string typeContingency { get; set; }
        public string codeContingency { get; set; }
        public string reason { get; set; }
    }
}
