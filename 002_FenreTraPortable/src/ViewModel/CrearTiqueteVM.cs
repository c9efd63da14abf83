namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// The ticket editor (CrearTiquetePage): the invoice editor's form, loading paths (blank, from a
    /// quote, from an issued document) and steps, issued as a ticket (TQ).
    /// </summary>
    public class CrearTiqueteVM : CrearFacturaVM
    {
        public CrearTiqueteVM()
        {
            tipoDocumento = "TQ";
        }

        /// <summary>
        /// The ticket's total in colones, other charges included.
        /// </summary>
        public decimal totalTicket => totalDocument;
    }
}
