// Part of the server stand-in: the inventory system (warehouses, families, suppliers, stock) and the company's link to it.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        static void MapInventarios() => Inventario.Register();

        /// <summary>
        /// The query's cia_id is the company a call is about (the invoicing company, or the stock company for warehouses,
        /// families, suppliers and stock); it must be of the caller's account.
        /// </summary>
        internal static class Inventario
        {
            internal static void Register()
            {
                // GET -> Reply<ConfiguracionInventarios>: Ok with Obj null when the company has none.
                Map("ConfiguracionInventarios/GetConfiguracionInventarios", c => Cia(c) is JObject cia
                    ? Reply.Of(Config(cia["Cia_id"])?.DeepClone(), 0, "") : Reply.Fail("La compañía no existe"));
                // POST [cia, ConfiguracionInventarios] -> Reply<bool>.
                Map("ConfiguracionInventarios/Agregar", c => SaveConfig(c, true));
                Map("ConfiguracionInventarios/Actualizar", c => SaveConfig(c, false));
                Map("ConfiguracionInventarios/Eliminar", c => Cia(c) is JObject cia && Store.Remove("ConfiguracionInventarios", "Cia_id", cia["Cia_id"])
                    ? Reply.Of(true) : Catalogos.No("La compañía no tiene configuración de inventarios"));
                // GET -> Reply<List<string>>: Ok when the inventory the company draws from has repeated product codes.
                Map("ConfiguracionInventarios/ObtenerCodigosRepetidos", c =>
                {
                    var cia = Cia(c);
                    var codes = cia == null ? new List<string>() : Of("ProductoInventario", Stock(cia)).GroupBy(p => ((string)p["codigo"]).ToUpperInvariant())
                        .Where(g => g.Count() > 1).Select(g => g.Key).ToList();
                    return codes.Count > 0 ? Reply.Of(codes, codes.Count) : Reply.Fail("No hay códigos repetidos");
                });

                Map("ConfiguracionInventarios/GetBodegas", c => Cia(c) is JObject cia ? Reply.Of(Of("Bodega", cia["Cia_id"]).ToList()) : Reply.Fail("La compañía no existe"));
                Map("ConfiguracionInventarios/GetProveedor", c => Cia(c) is JObject cia && Of("Proveedor", cia["Cia_id"]).FirstOrDefault(p => Store.Same(p["id_Proveedor"], c.Long("id_Proveedor")))
                    is JObject p ? Reply.Of(p) : Reply.Fail("El proveedor no existe"));
                // GET ?busqueda&cantidad&indice&tipo -> Reply<List<Proveedor>>.
                Map("ConfiguracionInventarios/GetProvidersPaging", c => Store.Page(c, Cia(c) is JObject cia
                    ? Of("Proveedor", cia["Cia_id"]).Where(p => Store.Same(p["tipo"], c.Int("tipo"))) : Enumerable.Empty<JObject>()));
                Map("ConfiguracionInventarios/GetFamilias", c => Cia(c) is JObject cia ? Reply.Of(Of("Familia", cia["Cia_id"]).ToList()) : Reply.Fail("La compañía no existe"));
                Map("ConfiguracionInventarios/GetSubFamilias", c => Cia(c) is JObject cia
                    ? Reply.Of(Of("Subfamilia", cia["Cia_id"]).Where(s => Store.Same(s["id_Familia"], c.Long("id_Familia"))).ToList()) : Reply.Fail("La compañía no existe"));
                // POST [cia, ModeloProductoInventarios] -> Reply<bool>: a new product of that inventory, without stock.
                Map("ConfiguracionInventarios/AgregarProducto", c =>
                {
                    var cia = Cia(c);
                    var dto = c.Body is JArray a && a.Count > 1 && cia != null && Store.Same(a[0], cia["Cia_id"]) ? a[1] as JObject : null;
                    string codigo = ((string)dto?["codigo"])?.Trim();
                    if (dto == null || string.IsNullOrEmpty(codigo) || string.IsNullOrEmpty((string)dto["descripcion"])) return Catalogos.No("Datos incompletos");
                    if (Of("ProductoInventario", cia["Cia_id"]).Any(p => Store.Same(p["codigo"], codigo))) return Catalogos.No("El producto ya está en inventarios");
                    if (!Of("Familia", cia["Cia_id"]).Any(f => Store.Same(f["id_Familia"], (string)dto["id_Familia"]))) return Catalogos.No("La familia no existe");
                    string sub = (string)dto["id_Subfamilia"];
                    if (!string.IsNullOrEmpty(sub) && !Of("Subfamilia", cia["Cia_id"]).Any(s => Store.Same(s["id_Subfamilia"], sub) && Store.Same(s["id_Familia"], (string)dto["id_Familia"])))
                        return Catalogos.No("La subfamilia no es de la familia");
                    decimal costo = Number(dto["costo_UV"]), inicial = Number(dto["costo_Inicial"]);
                    if (costo < 0 || inicial < 0) return Catalogos.No("El costo no puede ser negativo");
                    lock (Store.Sync) Store.Add("ProductoInventario", new JObject
                    {
                        ["Cia_id"] = cia["Cia_id"], ["codigo"] = codigo, ["descripcion"] = dto["descripcion"], ["costo_UV"] = costo, ["costo_Inicial"] = inicial,
                        ["id_Familia"] = dto["id_Familia"], ["id_Subfamilia"] = sub, ["precio_Compra"] = dto["precio_Compra"], ["precio_Venta"] = dto["precio_Venta"],
                        ["impuestoVentas"] = dto["impuestoVentas"], ["existencias"] = new JObject()
                    });
                    return Reply.Of(true);
                });
                // GET ?cia_id -> Reply<List<ProductoMoneda>>: the products of the inventory that company draws its stock from, less those
                // its catalogue already has with the same code in the inventory's currency (colones).
                Map("ConfiguracionInventarios/GetProductosInventarios", c => Cia(c) is JObject cia ? Reply.Of(Of("ProductoInventario", Stock(cia))
                    .Where(p => !Of("Producto", cia["Cia_id"]).Any(x => Store.Same(x["codigo"], (string)p["codigo"]) && Store.Same(x["moneda_id"], "CRC")))
                    .Select(p => new JObject { ["codigo"] = p["codigo"], ["descripcion"] = p["descripcion"], ["precio_Venta"] = p["precio_Venta"], ["moneda"] = "CRC" }).ToList())
                    : Reply.Fail("La compañía no existe"));
                // POST [cia, [ProductoMoneda...]] or [cia, ProductoMoneda] -> Reply<bool>: catalogue products made or updated from the inventory's, by code.
                Map("ConfiguracionInventarios/SincronizarProductos", Sync);
                Map("ConfiguracionInventarios/SincronizarProducto", Sync);
                // GET ?codigo&id_Bodega -> Reply<Existencias>: the product's stock in that warehouse.
                Map("ConfiguracionInventarios/GetExistencias", c =>
                {
                    var cia = Cia(c);
                    if (cia == null || !Of("Bodega", cia["Cia_id"]).Any(b => Store.Same(b["idBodega"], c.Long("id_Bodega")))) return Reply.Fail("La bodega no existe");
                    var p = Of("ProductoInventario", cia["Cia_id"]).FirstOrDefault(x => Store.Same(x["codigo"], c.Q("codigo")));
                    decimal cantidad = (decimal?)p?["existencias"]?[c.Long("id_Bodega").ToString()] ?? 0;
                    return Reply.Of(new JObject { ["mostrar"] = cantidad > 0, ["existencias1"] = cantidad });
                });
                // GET -> Reply<List<Proveedor>>: the company's suppliers (report filter).
                Map("Proveedor/GetListProvider", c => Reply.Of(c.Mine("Proveedor").ToList()));
            }

            static JObject Cia(Call c) => AccountCompany(c, c.Q("cia_id"));

            static JObject AccountCompany(Call c, object cia_id) =>
                Store.Find("Company", "Cia_id", cia_id) is JObject cia && Store.Same(cia["cta_id"], (string)c.Session.Cuenta["cta_id"]) ? cia : null;

            static IEnumerable<JObject> Of(string collection, object cia) => Store.All(collection).Where(r => Store.Same(r["Cia_id"], cia));

            static JObject Config(object cia) => Of("ConfiguracionInventarios", cia).FirstOrDefault();

            /// <summary>The company whose inventory a company draws from (itself unless its configuration names another).</summary>
            static long Stock(JObject cia) => (long?)Config(cia["Cia_id"])?["cia_id_rebaja_existencias"] ?? (long)cia["Cia_id"];

            static decimal Number(JToken t) => decimal.TryParse((string)t, NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : 0;

            static Reply SaveConfig(Call c, bool nueva)
            {
                var cia = Cia(c);
                var dto = c.Body is JArray a && a.Count > 1 && cia != null && Store.Same(a[0], cia["Cia_id"]) ? a[1] as JObject : null;
                if (dto == null) return Catalogos.No("La compañía no existe");
                var conf = Config(cia["Cia_id"]);
                if (nueva != (conf == null)) return Catalogos.No(nueva ? "La compañía ya tiene configuración de inventarios" : "La compañía no tiene configuración de inventarios");
                var stock = AccountCompany(c, (long?)dto["cia_id_rebaja_existencias"] ?? (long)cia["Cia_id"]);
                if (stock == null) return Catalogos.No("La compañía de existencias no existe");
                if (!Of("Bodega", stock["Cia_id"]).Any(b => Store.Same(b["idBodega"], (long?)dto["id_Bodega"]))) return Catalogos.No("La bodega no existe");
                if (!Of("Proveedor", stock["Cia_id"]).Any(p => Store.Same(p["id_Proveedor"], (long?)dto["id_Proveedor"]))) return Catalogos.No("El proveedor no existe");
                lock (Store.Sync)
                {
                    conf ??= Store.Add("ConfiguracionInventarios", new JObject { ["Cia_id"] = cia["Cia_id"], ["configuracion_id"] = 0 }, "configuracion_id");
                    foreach (string f in new[] { "afectaInventarios", "cia_id_rebaja_existencias", "cia_idSincronizar", "id_Bodega", "id_Proveedor" }) conf[f] = dto[f];
                }
                return Reply.Of(true);
            }

            static Reply Sync(Call c)
            {
                var cia = Cia(c);
                var items = c.Body is JArray a && a.Count > 1 && cia != null && Store.Same(a[0], cia["Cia_id"]) ? (a[1] as JArray ?? new JArray(a[1])).OfType<JObject>().ToList() : null;
                if (items == null || items.Count == 0) return Catalogos.No("No hay productos que sincronizar");
                var stock = Of("ProductoInventario", Stock(cia)).ToList();
                foreach (var i in items)
                {
                    if (!stock.Any(p => Store.Same(p["codigo"], (string)i["codigo"]))) return Catalogos.No("El producto " + i["codigo"] + " no está en inventarios");
                    if (Store.Find("Moneda", "moneda_id", (string)i["moneda"]) == null || Number(i["precio_Venta"]) < 0) return Catalogos.No("El precio o la moneda de " + i["codigo"] + " no es válido");
                }
                lock (Store.Sync)
                {
                    foreach (var i in items)
                    {
                        var inv = stock.First(p => Store.Same(p["codigo"], (string)i["codigo"]));
                        var p = Of("Producto", cia["Cia_id"]).FirstOrDefault(x => Store.Same(x["codigo"], (string)i["codigo"]));
                        if (p == null)
                        {
                            p = Store.Add("Producto", new JObject { ["Cia_id"] = cia["Cia_id"], ["producto_id"] = 0, ["codigo"] = inv["codigo"], ["descripcion"] = "", ["segundo_codigo"] = "",
                                ["unidad_id"] = 1, ["tipo"] = "04", ["esServicio"] = false, ["estado"] = true, ["porcentajeExoneracion"] = "0.0" }, "producto_id");
                            var tax = Store.All("Impuestos").FirstOrDefault(t => (string)t["Codigo"] != "10" && Number(t["monto"]) == Number(inv["impuestoVentas"]));
                            Catalogos.SetTaxes(p, tax == null ? new List<string>() : new List<string> { (string)tax["impuesto_id"] });
                        }
                        p["nombre"] = i["descripcion"];
                        p["precio"] = Number(i["precio_Venta"]);
                        p["moneda_id"] = i["moneda"];
                    }
                }
                return Reply.Of(true);
            }
        }
    }
}
