namespace FenreTra.Portable.Models
{
    public class ModeloEditarCliente
    {
        [Newtonsoft.Json.JsonProperty("cliente_id")]
        public long cliente_Id { get; set; }

        [Newtonsoft.Json.JsonProperty("moneda_id")]
        public string moneda_Id { get; set; }

        [Newtonsoft.Json.JsonProperty("codigo")]
        public string codigo { get; set; }

        [Newtonsoft.Json.JsonProperty("identificacionTipo")]
        public string identificacionTipo { get; set; }

        [Newtonsoft.Json.JsonProperty("identificacion")]
        public string identificacion { get; set; }

        [Newtonsoft.Json.JsonProperty("titulo")]
        public string titulo { get; set; }

        [Newtonsoft.Json.JsonProperty("nombre")]
        public string nombre { get; set; }

        [Newtonsoft.Json.JsonProperty("email")]
        public string email { get; set; }

        [Newtonsoft.Json.JsonProperty("telefonos")]
        public string telefonos { get; set; }

        /// <summary>
        /// Because this member is typed object, Newtonsoft.Json fills it with whatever the JSON
        /// holds, such as a string, a number or a JToken, so readers must check the runtime type
        /// before use. The same holds for fax, apartado, webSite, nombreComercial, precio_id and
        /// contacto.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("movilSms")]
        public object movilSms { get; set; }

        [Newtonsoft.Json.JsonProperty("fax")]
        public object fax { get; set; }

        [Newtonsoft.Json.JsonProperty("apartado")]
        public object apartado { get; set; }

        /// <summary>
        /// The location ids are long and default to 0 when their keys are absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pais_id")]
        public long pais_Id { get; set; }

        [Newtonsoft.Json.JsonProperty("provincia_id")]
        public long provincia_Id { get; set; }

        [Newtonsoft.Json.JsonProperty("canton_id")]
        public long canton_Id { get; set; }

        [Newtonsoft.Json.JsonProperty("distrito_id")]
        public long distrito_Id { get; set; }

        [Newtonsoft.Json.JsonProperty("barrio_id")]
        public long barrio_Id { get; set; }

        [Newtonsoft.Json.JsonProperty("direccion")]
        public string direccion { get; set; }

        [Newtonsoft.Json.JsonProperty("webSite")]
        public object webSite { get; set; }

        /// <summary>
        /// diasCredito, descuento and limiteCredito are long, so they hold whole numbers only. Here
        /// descuento is long, while the document headers carry descuento as float.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("dias_credito")]
        public long diasCredito { get; set; }

        [Newtonsoft.Json.JsonProperty("descuento")]
        public long descuento { get; set; }

        [Newtonsoft.Json.JsonProperty("limite_credito")]
        public long limiteCredito { get; set; }

        [Newtonsoft.Json.JsonProperty("nombre_comercial")]
        public object nombreComercial { get; set; }

        [Newtonsoft.Json.JsonProperty("precio_id")]
        public object precio_id { get; set; }

        [Newtonsoft.Json.JsonProperty("contacto")]
        public object contacto { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_tipo_documento")]
        public string exoneracion_tipo_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_numero_documento")]
        public string exoneracion_numero_documento { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_nombre_institucion")]
        public string exoneracion_nombre_institucion { get; set; }

        /// <summary>
        /// A string here, as in ModeloDocumentosEncabezado, with no date checking in this type.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("exoneracion_fecha_emision")]
        public string exoneracion_fecha_emision { get; set; }

        [Newtonsoft.Json.JsonProperty("exoneracion_porcentaje_compra")]
        public decimal exoneracion_porcentaje_compra { get; set; }
    }
}
