namespace FenreTra.Portable.Helpers
{
    /// <summary>
    /// Secure-storage keys shared by several pages.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The customer chosen for the document being written, as JSON.
        /// </summary>
        public const string customerData = "datosCliente";
    }
}
