// Part of the server stand-in: recharging an account's documents with a bought activation code.
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapSession2()
        {
            // POST {codigo} -> Reply<int>: a paid, unused code of Recarga {codigo, documentos, pagado} credits the
            // account's plan once; Obj the documents left. No code is paid unless registered so.
            Map("Cuenta/ActivateRecharge", c =>
            {
                var recarga = Store.Find("Recarga", "codigo", ((string)c.Body?["codigo"])?.Trim());
                lock (Store.Sync)
                {
                    if (recarga == null || recarga["pagado"]?.Value<bool>() != true) return Reply.Fail("El código no corresponde a una recarga pagada");
                    if (recarga["cta_id"] != null) return Reply.Fail("El código ya fue utilizado");
                    recarga["cta_id"] = c.Session.Cuenta["cta_id"];
                    c.Session.Cuenta["planDocumentos"] = (int)c.Session.Cuenta["planDocumentos"] + (int)recarga["documentos"];
                }
                return table["Cuenta/GetCountDocuments"].handler(c);
            });
        }
    }
}
