// Part of the server stand-in: the customer forms' exoneration lookup (by its document number).
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapCatalog()
        {
            // GET ?numeroDocumento -> Reply<Cliente> with the exoneracion_* fields of that authorization.
            Map("Cliente/GetExoneration", c => Store.Find("Exoneracion", "exoneracion_numero_documento", c.Q("numeroDocumento")?.Trim()) is JObject e
                ? Reply.Of(e) : Reply.Fail("No se encontró la exoneración"));
        }
    }
}
