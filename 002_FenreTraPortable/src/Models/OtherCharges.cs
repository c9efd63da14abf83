namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Other charge of the document being edited (kept as JSON under "datosOtrosCargos") or of a
    /// stored quote. A porcentaje of 0 is a fixed amount; otherwise montoCargo is recalculated
    /// from the lines.
    /// </summary>
    public class OtherCharges
    {
        public string tipoDocumento { get; set; }
        public string tipoDocumentoOtros { get; set; }
        public string nombreDocumento { get; set; }
        public string detalle { get; set; }
        public decimal porcentaje { get; set; }
        public decimal montoCargo { get; set; }
        public string nombreTercero { get; set; }
        public string numeroIdentidadTercero { get; set; }
        public string tipoIdentificacionTercero { get; set; }
        /// <summary>
        /// Row number in the list; the delete button carries it as its ClassId.
        /// </summary>
        public int ButtonID { get; set; }
    }
}
