// Part of the server stand-in: saving a new quote (proforma) and editing one not yet invoiced.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapDocs()
        {
            // POST body a Proforma (customer, amounts in colones, Total in its currency, lines with taxes, other charges) -> Reply<long>: the new quote's id.
            Map("Proforma/PostNewProforma", c => SaveProforma(c, false));
            // POST body a Proforma with its proformaEncabezado_id -> Reply<long>: the quote replaced, keeping its id and date.
            Map("Proforma/PostEditProforma", c => SaveProforma(c, true));
        }

        static object SaveProforma(Call c, bool edit)
        {
            if (c.Body is not JObject p || p["doc_proformaDetalle"] is not JArray { Count: > 0 }) return Reply.Fail("La proforma no tiene líneas");
            var old = edit ? c.Mine("Proforma").FirstOrDefault(r => Store.Same(r["proformaEncabezado_id"], (long?)p["proformaEncabezado_id"] ?? 0)) : null;
            if (edit && old == null) return Reply.Fail("No existe la proforma");
            if ((bool?)old?["facturado"] == true) return Reply.Fail("La proforma ya fue facturada y no se puede editar");

            // Empty members are dropped, so the customer, products and taxes are taken from the catalogues.
            foreach (var v in p.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.Null).ToList()) (v.Parent as JProperty ?? (JToken)v).Remove();
            p.Remove("Token");
            p["Cia_id"] = c.Cia;
            p["proformaEncabezado_id"] = old?["proformaEncabezado_id"] ?? 0;
            p["fechaRegistro"] = old?.GetValue("fechaRegistro", StringComparison.OrdinalIgnoreCase) ?? DateTime.Now;
            p["facturado"] = false;
            p["Estado"] = "Pendiente";
            p["TotalShow"] = ((string)p["moneda_id"] ?? "CRC") + " " + ((decimal?)p["Total"] ?? 0).ToString("N2", CultureInfo.InvariantCulture);
            Documentos.Resolve(p);
            lock (Store.Sync)
            {
                if (old != null) Store.Remove("Proforma", "proformaEncabezado_id", (long)old["proformaEncabezado_id"]);
                Store.Add("Proforma", p, "proformaEncabezado_id");
            }
            return Reply.Of((long)p["proformaEncabezado_id"], 0, edit ? "La proforma se actualizó correctamente." : "La proforma se creó correctamente.");
        }
    }
}
