namespace FenreTra.Portable.Models
{
    /// <summary>
    /// What the server answers for an issued invoice (Factura.PostInvoce): its state and the ids
    /// its PDF is asked for with.
    /// </summary>
    public class FacturaPostResult
    {
        public int estado { get; set; }
        public long idDocSeleccionado { get; set; }
        public string serie_id { get; set; }
        public string sucursal_id { get; set; }
        public string terminal_id { get; set; }
    }
}
