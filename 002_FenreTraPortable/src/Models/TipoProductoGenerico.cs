namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Imported with "using static" by CrearFacturaVM.GetGenerals; none of its members are used.
    /// </summary>
    public static class TipoProductoGenerico
    {
    }
}
