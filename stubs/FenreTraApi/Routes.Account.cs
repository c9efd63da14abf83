// Part of the server stand-in: the routes of registering and password recovery, users, companies, print settings and help videos.
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapAccount() => AccountRoutes.Register();

        /// <summary>Whether an e-mail address has the shape name@domain.tld (also used by other route files).</summary>
        static bool EmailOk(string email) => email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>The routes of accounts, users, companies, settings and help (nested, so their helpers' names stay apart).</summary>
        static class AccountRoutes
        {
            /// <summary>The company cia_id when it belongs to the caller's account, else null.</summary>
            static JObject AccountCompany(Call c, object cia_id)
            {
                var cia = Store.Find("Company", "Cia_id", cia_id);
                return cia != null && Store.Same(cia["cta_id"], (string)c.Session.Cuenta["cta_id"]) ? cia : null;
            }

            internal static void Register()
            {
                // POST {nombre, identificacionTipo, identificacion, email, password} -> Reply<bool>: a new account
                // with its company and its administrator, on a 30-day plan of 100 documents.
                Map("Cuenta/Register", c =>
                {
                    var b = c.Body as JObject;
                    string nombre = ((string)b?["nombre"])?.Trim(), tipo = (string)b?["identificacionTipo"], id = (string)b?["identificacion"];
                    string email = ((string)b?["email"])?.Trim(), password = (string)b?["password"];
                    if (string.IsNullOrEmpty(nombre)) return Reply.Fail("Debe indicar el nombre");
                    if (!Docs.IdOk(tipo, id)) return Reply.Fail("La identificación no corresponde a su tipo");
                    if (!EmailOk(email)) return Reply.Fail("El correo no es válido");
                    if (password == null || password.Length < 6) return Reply.Fail("La contraseña debe tener al menos 6 caracteres");
                    lock (Store.Sync)
                    {
                        if (Store.Find("Usuario", "Email", email) != null) return Reply.Fail("Ya existe un usuario con ese correo");
                        var cuenta = Store.Add("Cuenta", new JObject { ["Nombre"] = nombre, ["Email"] = email, ["plan"] = "Prueba", ["planDocumentos"] = 100,
                            ["planInicio"] = DateTime.Today.ToString("yyyy-MM-dd"), ["planDias"] = 30 }, "cta_id");
                        string cta = cuenta["cta_id"].ToString();
                        cuenta["cta_id"] = cta;
                        var cia = Store.Add("Company", new JObject { ["cta_id"] = cta, ["nombre"] = nombre, ["nombreComercial"] = nombre, ["identificacionTipo"] = tipo,
                            ["identificacion"] = id, ["email"] = email, ["telefono"] = "", ["direccion"] = "", ["moneda_id"] = "CRC", ["sucursal"] = "001",
                            ["terminal"] = "00001", ["logo"] = "", ["activo"] = true }, "Cia_id");
                        Store.Add("Usuario", new JObject { ["cta_id"] = cta, ["Cia_id"] = cia["Cia_id"], ["nombre"] = nombre, ["Email"] = email,
                            ["Password"] = password, ["uTipo"] = "ad" }, "usuario_id");
                    }
                    return Reply.Of(true);
                }, open: true);

                // POST {email} -> Reply<bool>: gives every user row with that e-mail (one per account) a temporary password and mails it (to the Correo outbox).
                Map("Usuario/RecoverPassword", c =>
                {
                    string email = ((string)c.Body?["email"])?.Trim();
                    var user = EmailOk(email) ? Store.Find("Usuario", "Email", email) : null;
                    if (user == null) return Reply.Fail("No hay un usuario con ese correo");
                    string temporal = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();
                    lock (Store.Sync) Store.All("Usuario").Where(u => Store.Same(u["Email"], email)).ToList().ForEach(u => u["Password"] = temporal);
                    Store.Add("Correo", new JObject { ["para"] = email, ["asunto"] = "Recuperación de contraseña", ["fecha"] = DateTime.Now,
                        ["cuerpo"] = $"Su contraseña temporal es {temporal}. Cámbiela al ingresar." });
                    Console.WriteLine($"Correo a {email}: contraseña temporal {temporal}");
                    return Reply.Of(true);
                }, open: true);

                // GET -> Reply<List<User>>: the users of the caller's account.
                Map("User/GetListUser", c => Reply.Of(Store.All("Usuario").Where(u => Store.Same(u["cta_id"], (string)c.Session.Cuenta["cta_id"]))
                    .Select(u => new JObject { ["usuario_id"] = u["usuario_id"], ["nombre"] = u["nombre"] }).ToList()));

                Map("Company/GetOne", c => AccountCompany(c, c.Q("cia_id")) is JObject cia ? Reply.Of(cia) : Reply.Fail("La compañía no existe"));

                // GET ?busqueda&cantidad&indice -> a page of the account's companies.
                Map("Company/GetListCompanies", c => Store.Page(c, Store.All("Company").Where(r => Store.Same(r["cta_id"], (string)c.Session.Cuenta["cta_id"]))));

                // GET ?cia_id -> Reply<bool>: whether the company works with the inventory system (a configuration or warehouses
                // of its own), so that a deleted configuration can be made again.
                Map("Company/GetConfirmacionInventarios", c => AccountCompany(c, c.Q("cia_id")) == null ? Reply.Fail("La compañía no existe")
                    : Reply.Of(new[] { "ConfiguracionInventarios", "Bodega" }.Any(k => Store.All(k).Any(r => Store.Same(r["Cia_id"], c.Q("cia_id"))))));

                // POST ModelEditFormat {cia_Id, selectCia_Id, logo} -> Reply<bool>: the logo of that company.
                Map("Company/PostFormat", c =>
                {
                    var cia = AccountCompany(c, (string)c.Body?["selectCia_Id"]);
                    if (cia == null) return Reply.Fail("La compañía no existe");
                    lock (Store.Sync) cia["logo"] = (string)c.Body["logo"] ?? "";
                    return Reply.Of(true);
                });

                // GET ?cia_id -> Reply<Configuration>: the company's print settings (the standard ones until it saves its own).
                Map("Configuration/GetConfiguration", c =>
                {
                    var cia = AccountCompany(c, c.Q("cia_id"));
                    if (cia == null) return Reply.Fail("La compañía no existe");
                    return Reply.Of(Store.Find("Configuration", "Cia_id", cia["Cia_id"]) ?? new JObject
                    {
                        ["configuracion_id"] = 0, ["Cia_id"] = cia["Cia_id"], ["plantillaFactura"] = "ReporteFactura2", ["plantillaFacturaExportacion"] = "ReporteFactura2",
                        ["plantillaTiquete"] = "ReporteTiquetePos", ["plantillaRecibo"] = "ReporteRecibo2", ["plantillaNotaCredito"] = "ReporteNotaCredito2",
                        ["plantillaNotaDebito"] = "ReporteNotaDebito2", ["plantillaProforma"] = "ReporteProforma2", ["colorLineExternal"] = "#18457e",
                        ["colorLineInternal"] = "#bcdbef", ["emailReply"] = cia["email"], ["Notaplantilla"] = ""
                    });
                });

                // POST {colorLineExternal, ..., selectCia_id} -> Reply<bool>; colours may come with "%" for "#".
                Map("Configuration/SaveConfiguration", c =>
                {
                    var b = c.Body as JObject;
                    var cia = AccountCompany(c, (string)b?["selectCia_id"]);
                    if (cia == null) return Reply.Fail("La compañía no existe");
                    string reply = (string)b["emailReply"];
                    if (!string.IsNullOrEmpty(reply) && !EmailOk(reply)) return Reply.Fail("El correo de respuesta no es válido");
                    lock (Store.Sync)
                    {
                        var conf = Store.Find("Configuration", "Cia_id", cia["Cia_id"]) ?? Store.Add("Configuration", new JObject { ["Cia_id"] = cia["Cia_id"] }, "configuracion_id");
                        foreach (string f in new[] { "plantillaFactura", "plantillaFacturaExportacion", "plantillaTiquete", "plantillaRecibo", "plantillaNotaCredito",
                            "plantillaNotaDebito", "plantillaProforma", "emailReply" })
                        {
                            conf[f] = b[f];
                        }
                        conf["Notaplantilla"] = b["notaPlantilla"];
                        conf["colorLineExternal"] = ((string)b["colorLineExternal"])?.Replace("%", "#");
                        conf["colorLineInternal"] = ((string)b["colorLineInternal"])?.Replace("%", "#");
                    }
                    return Reply.Of(true);
                });

                // GET ?busqueda&cantidad&indice&appName -> a page of the app's videos whose title or description has busqueda.
                Map("Help/GetVideosPaging", c =>
                {
                    string text = c.Q("busqueda") ?? "";
                    var list = Store.All("Help").Where(h => Store.Same(h["appName"], c.Q("appName")) &&
                        ((string)h["tituloVideo"] + " " + (string)h["descripcionVideo"]).Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
                    int size = c.Int("cantidad");
                    return Reply.Of(list.Skip(Math.Max(0, c.Int("indice"))).Take(size > 0 ? size : int.MaxValue).ToList(), list.Count);
                });
            }
        }
    }
}
