using System.Collections.Generic;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Line of a stored quote (Proforma.doc_proformaDetalle).
    /// </summary>
    public class ProformaDetalle : DocumentoDetalle
    {
        public string exoneracion_nombre_institucion_codigo { get; set; }
        public List<doc_documentoImpuesto> doc_proformaImpuesto { get; set; }
    }
}
