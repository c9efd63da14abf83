namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Product family of the inventory system.
    /// </summary>
    public class Familia
    {
        public long id_Familia { get; set; }
        public string descripcion { get; set; }
    }
}
