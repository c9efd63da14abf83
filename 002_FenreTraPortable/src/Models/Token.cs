namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Session data issued at sign-in; kept in secure storage as "Alltoken".
    /// </summary>
    public class Token
    {
        public string Access_token { get; set; }
        public long cId { get; set; }
        public string cIden { get; set; }
        public string CiaName { get; set; }
        public long UserId { get; set; }
        public string UserName { get; set; }
        public string cta_id { get; set; }
        public string cMonId { get; set; }
        public string FechaVencimiento { get; set; }
        public long diasVigente { get; set; }
        public bool Vigente { get; set; }
        public string uTipo { get; set; }
    }
}
