namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Line type of the ModeloDocumentoEncabezado and ModeloDocumentoEncabezadoPreview headers.
    /// Those headers are never filled by the app, so no line field is needed.
    /// </summary>
    public class ModeloDocumentoDetalle
    {
    }
}
