namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Product reference of a posted line: only its CABYS code.
    /// </summary>
    public class ModeloDocumentoDetalleProducto
    {
        [Newtonsoft.Json.JsonProperty("segundo_codigo")]
        public string segundo_codigo { get; set; }
    }
}
