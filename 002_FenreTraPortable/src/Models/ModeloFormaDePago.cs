namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Payment line sent with an invoice or its preview.
    /// </summary>
    public class ModeloFormaDePago
    {
        [Newtonsoft.Json.JsonProperty("formaPago_id")]
        public string formaPago_id { get; set; }

        [Newtonsoft.Json.JsonProperty("monto")]
        public float monto { get; set; }

        [Newtonsoft.Json.JsonProperty("nombre")]
        public string nombre { get; set; }

        [Newtonsoft.Json.JsonProperty("referencia")]
        public string referencia { get; set; }
    }
}
