namespace FenreTra.Portable.Models
{
    /// <summary>
    /// A place of an address (country, province, canton, district or neighbourhood).
    /// </summary>
    public class Ubicacion
    {
        public long id { get; set; }
        public string nombre { get; set; }
    }
}
