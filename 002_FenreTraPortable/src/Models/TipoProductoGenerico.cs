namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Imported with "using static" by CrearFacturaVM.3; none of its members are used.
    /// </summary>
    public static class TipoProductoGenerico
    {
    }
}
