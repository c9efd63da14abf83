namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Warehouse of the inventory system.
    /// </summary>
    public class Bodega
    {
        public long idBodega { get; set; }
        public string descripcion { get; set; }
    }
}
