// Part of the server stand-in: the customer forms' lookups (a taxpayer's name by id, an exoneration by its document number).
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapCatalog()
        {
            // GET ?identificacion -> Reply<Cliente> {nombre, identificacionTipo} from the register of taxpayers.
            Map("Cliente/GetNameCustomer", c => Store.Find("Contribuyente", "identificacion", c.Q("identificacion")?.Trim()) is JObject t
                ? Reply.Of(new JObject { ["nombre"] = t["nombre"], ["identificacion"] = t["identificacion"], ["identificacionTipo"] = t["identificacionTipo"] })
                : Reply.Fail("No se encontró la identificación"));
            // GET ?numeroDocumento -> Reply<Cliente> with the exoneracion_* fields of that authorization.
            Map("Cliente/GetExoneration", c => Store.Find("Exoneracion", "exoneracion_numero_documento", c.Q("numeroDocumento")?.Trim()) is JObject e
                ? Reply.Of(e) : Reply.Fail("No se encontró la exoneración"));
        }
    }
}
