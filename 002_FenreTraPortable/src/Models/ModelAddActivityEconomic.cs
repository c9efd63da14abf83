namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Activity added to the company by PostAddActivityEconomic.
    /// </summary>
    public class ModelAddActivityEconomic
    {
        public string codigoActividad { get; set; }
    }
}
