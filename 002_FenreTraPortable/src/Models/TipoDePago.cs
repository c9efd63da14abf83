namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Sale condition (cash, credit, ...) of the document editor's picker.
    /// </summary>
    public class TipoDePago
    {
        public int value { get; set; }
        public string descripcion { get; set; }
    }
}
