// Part of the server stand-in: the routes of sign-in (accounts, token, documents left, device, inventory settings).
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static IEnumerable<JObject> Users(string email, string password) => Store.All("Usuario")
            .Where(u => Store.Same(u["Email"], email) && (string)u["Password"] == password);

        static void MapSession()
        {
            // GET ?email&password -> Reply<List<Cuenta>>: the accounts where that user may sign in.
            Map("Cuenta/GetAccounts", c =>
            {
                var accounts = Users(c.Q("email"), c.Q("password")).Select(u => Store.Find("Cuenta", "cta_id", (string)u["cta_id"])).Where(a => a != null)
                    .Select(a => new JObject { ["cta_id"] = a["cta_id"], ["Nombre"] = a["Nombre"], ["Email"] = a["Email"] }).ToList();
                return accounts.Count > 0 ? Reply.Of(accounts, accounts.Count) : Reply.Fail("Correo o contraseña incorrectos");
            }, open: true);

            // POST body Usuario {Email, Password, Cuenta {cta_id or Nombre}} -> Token (Access_token "" when refused).
            Map("Usuario/GenerarToken", c =>
            {
                var cuenta = c.Body?["Cuenta"] as JObject;
                var user = Users((string)c.Body?["Email"], (string)c.Body?["Password"]).FirstOrDefault(u => cuenta == null ||
                    (cuenta["cta_id"] != null ? Store.Same(u["cta_id"], (string)cuenta["cta_id"])
                        : Store.Same(Store.Find("Cuenta", "cta_id", (string)u["cta_id"])?["Nombre"], (string)cuenta["Nombre"])));
                if (user == null) return new JObject { ["Access_token"] = "" };

                var account = Store.Find("Cuenta", "cta_id", (string)user["cta_id"]);
                var session = new Session { Token = NewToken(), Cuenta = account, Usuario = user, CiaId = (long)user["Cia_id"] };
                lock (Sessions) Sessions[session.Token] = session;
                var company = Store.Find("Company", "Cia_id", session.CiaId);
                DateTime end = Store.DateOf(account["planInicio"]).Value.AddDays((int)account["planDias"]);
                long days = (end.Date - DateTime.Today).Days;
                return new JObject
                {
                    ["Access_token"] = session.Token, ["cId"] = session.CiaId, ["cIden"] = company["identificacion"], ["CiaName"] = company["nombre"],
                    ["UserId"] = user["usuario_id"], ["UserName"] = user["nombre"], ["cta_id"] = account["cta_id"], ["cMonId"] = company["moneda_id"],
                    ["FechaVencimiento"] = end.ToString("yyyy-MM-dd"), ["diasVigente"] = days, ["Vigente"] = days >= 0, ["uTipo"] = user["uTipo"]
                };
            }, open: true);

            // GET -> Reply<int>: the documents of the plan not used yet (issued documents carry a Clave).
            Map("Cuenta/GetCountDocuments", c =>
            {
                int used = Docs.Collections.Sum(name => c.Mine(name).Count(d => !string.IsNullOrEmpty((string)d["Clave"])));
                return Reply.Of(Math.Max(0, (int)c.Session.Cuenta["planDocumentos"] - used));
            });

            // POST body Dispositivo {cta_id, usuario_id, player_id, app_codigo} -> Reply<bool>.
            Map("Dispositivo/PostDispositivoRegistrar", c =>
            {
                var device = (JObject)c.Body;
                Store.Remove("Dispositivo", "player_id", (string)device["player_id"]);
                Store.Add("Dispositivo", device);
                return Reply.Of(true);
            });

        }
    }
}
