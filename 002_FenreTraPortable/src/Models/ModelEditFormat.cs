namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Print format posted by Company.PostFormat: the signed-in company, the edited one and its logo.
    /// </summary>
    public class ModelEditFormat
    {
        public string cia_Id { get; set; }
        public long selectCia_Id { get; set; }
        public string logo { get; set; }
    }
}
