// Part of the server stand-in: the routes of the company switch, creating and editing companies, address places and the taxpayer-name lookup.
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        /// <summary>
        /// Registers the routes that switch the caller to another company of its account, add and
        /// edit companies, list places and look up a name by identification number. The local Own
        /// gives a company only when its cta_id matches the session's account, else null; Check
        /// returns the first failing message for name, trade name or e-mail, or null. UseCompany
        /// stores a new token session that keeps the caller's account and user, and store writes
        /// run under Store.Sync.
        /// </summary>
        static void MapCompany()
        {
            JObject Own(Call c, object cia_id) => Store.Find("Company", "Cia_id", cia_id) is JObject cia && Store.Same(cia["cta_id"], (string)c.Session.Cuenta["cta_id"]) ? cia : null;
            string Check(JObject b) => string.IsNullOrWhiteSpace((string)b?["nombre"]) ? "Debe indicar el nombre"
                : string.IsNullOrWhiteSpace((string)b["nombreComercial"]) ? "Debe indicar el nombre comercial"
                : !EmailOk((string)b["email"]) ? "El correo no es válido" : null;

            // POST ?cia_id -> Reply<Token>: a session of the same user on another company of the account.
            Map("Company/UseCompany", c =>
            {
                var cia = Own(c, c.Q("cia_id"));
                if (cia == null) return Reply.Fail("La compañía no existe");
                var session = new Session { Token = NewToken(), Cuenta = c.Session.Cuenta, Usuario = c.Session.Usuario, CiaId = (long)cia["Cia_id"] };
                lock (Sessions) Sessions[session.Token] = session;
                return Reply.Of(new JObject
                {
                    ["Access_token"] = session.Token, ["cId"] = cia["Cia_id"], ["cIden"] = cia["identificacion"], ["CiaName"] = cia["nombre"], ["cMonId"] = cia["moneda_id"],
                    ["UserId"] = c.Session.Usuario["usuario_id"], ["UserName"] = c.Session.Usuario["nombre"], ["cta_id"] = c.Session.Cuenta["cta_id"], ["uTipo"] = c.Session.Usuario["uTipo"]
                });
            });

            // POST Company -> Reply<bool>: a new company of the account (its documents and activities start empty).
            Map("Company/PostNewCompany", c =>
            {
                var b = c.Body as JObject;
                string error = Check(b) ?? (!Docs.IdOk((string)b["identificacionTipo"], (string)b["identificacion"]) ? "La identificación no corresponde a su tipo"
                    : Store.Find("Ubicacion", "id", (string)b["pais_id"]) == null ? "Debe indicar el país" : null);
                if (error != null) return Reply.Fail(error);
                lock (Store.Sync)
                {
                    string cta = (string)c.Session.Cuenta["cta_id"];
                    if (Store.All("Company").Any(r => Store.Same(r["cta_id"], cta) && Store.Same(r["identificacion"], (string)b["identificacion"])))
                        return Reply.Fail("La cuenta ya tiene una compañía con esa identificación");
                    var cia = new JObject(b.Properties().Where(p => p.Name is not ("Token" or "Cia_id" or "button1ID" or "icon")));
                    cia["cta_id"] = cta;
                    cia["sucursal"] = "001";
                    cia["terminal"] = "00001";
                    cia["logo"] = "";
                    cia["activo"] = true;
                    Store.Add("Company", cia, "Cia_id");
                    if (Store.Find("gen_actividadesEconomicas", "codigo", (string)b["codigoActividad"]) is JObject act)
                        Store.Add("CodeActivity", new JObject { ["Cia_id"] = cia["Cia_id"], ["codigo"] = act["codigo"], ["nombre"] = act["nombre"], ["descripcion"] = "Actividad Principal" }, "actividad_id");
                }
                return Reply.Of(true);
            });

            // POST Company -> Reply<bool>: the company's names, phone, e-mail, web site and address.
            Map("Company/PostEditCompany", c =>
            {
                var b = c.Body as JObject;
                var cia = Own(c, (string)b?["Cia_id"]);
                if (cia == null) return Reply.Fail("La compañía no existe");
                string error = Check(b);
                if (error != null) return Reply.Fail(error);
                lock (Store.Sync)
                {
                    foreach (string f in new[] { "nombre", "nombreComercial", "telefono", "email", "sitioWeb", "direccion" }) cia[f] = b[f];
                }
                return Reply.Of(true);
            });

            // GET ?tipo&padre_id -> Reply<List<Ubicacion>>: the places of that kind inside padre_id (countries: 0).
            Map("Company/GetUbicaciones", c => Reply.Of(Store.All("Ubicacion").Where(u => Store.Same(u["tipo"], c.Q("tipo")) && Store.Same(u["padre_id"], c.Long("padre_id")))
                .Select(u => new JObject { ["id"] = u["id"], ["nombre"] = u["nombre"] }).ToList()));

            // GET ?identificacion -> Reply<string>: the name registered for that number (companies, customers and the register of taxpayers).
            Map("Company/GetNameTaxpayer", c => Store.All("Company").Concat(Store.All("Cliente")).Concat(Store.All("Contribuyente")).FirstOrDefault(r => Store.Same(r["identificacion"], c.Q("identificacion")))
                is JObject r ? Reply.Of((string)r["nombre"]) : Reply.Fail("Identificación no registrada"));
        }
    }
}
