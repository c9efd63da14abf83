namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Product subfamily of the inventory system.
    /// </summary>
    public class Subfamilia
    {
        public long id_Subfamilia { get; set; }
        public string descripcion { get; set; }
    }
}
