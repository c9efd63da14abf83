// Part of the server stand-in: the routes of the catalogues (customers and contacts, products and their taxes, currencies, payment methods, units, CABYS, economic activities, price lists).
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static partial class Routes
    {
        /// <summary>
        /// Register maps the catalogue routes onto the in-memory Store. Company records are read
        /// through c.Mine and shared lookups through Store.All, and records are matched with
        /// Store.Same. Each save checks all of its rules before anything is written, so a refused
        /// request, answered with No (Obj false) or a failed Reply, leaves the Store as it was.
        /// Deleting a customer or product only inactivates it while other records still name it. A
        /// posted [cia, dto] array is read only when its first item matches c.Cia.
        /// </summary>
        static void MapCatalogos() => Catalogos.Register();

        static class Catalogos
        {
            static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
            static readonly string[] DocCollections = Docs.Collections.Append("Proforma").ToArray();

            internal static void Register()
            {
                // Customers. GET -> List<Cliente>; GET ?cliente_id -> Cliente (null when not found).
                Map("Cliente/GetClientes", c => c.Mine("Cliente").Select(Customer).ToList());
                Map("Cliente/GetOne", c => c.Mine("Cliente").FirstOrDefault(r => Store.Same(r["Cliente_id"], c.Long("cliente_id"))) is JObject r ? Customer(r) : null);
                // GET ?busqueda&cantidad&indice&estado (1 active, 0 inactive, else all) -> Reply<List<Cliente>>.
                Map("Cliente/GetCustomersPaging", c => Numbered(Store.Page(c, ByState(c, c.Mine("Cliente")).Select(Customer)), "button1ID"));
                // POST ModeloEditarCliente -> Reply<bool>.
                Map("Cliente/PostNewCustomer", c => SaveCustomer(c, true));
                Map("Cliente/PostEditCustomer", c => SaveCustomer(c, false));
                Map("Cliente/ActivateCustomer", c => SetState(Mine(c, "Cliente", "Cliente_id", c.Long("cliente_id")), true));
                // POST ?cliente_id -> Reply<bool>: deleted (true) when no document names the customer, else inactivated (false).
                Map("Cliente/DeleteCustomer", c =>
                {
                    var r = Mine(c, "Cliente", "Cliente_id", c.Long("cliente_id"));
                    if (r == null) return No("El cliente no existe");
                    if (DocCollections.Any(n => c.Mine(n).Any(d => Store.Same(d.GetValue("cliente_id", StringComparison.OrdinalIgnoreCase), r["Cliente_id"])))) return SetState(r, false);
                    lock (Store.Sync)
                    {
                        Contacts(c, (string)r["Cliente_id"]).ForEach(k => Store.Remove("Contactos", "contacto_id", k["contacto_id"]));
                        Store.Remove("Cliente", "Cliente_id", r["Cliente_id"]);
                    }
                    return Reply.Of(true, 0, "Cliente eliminado");
                });

                // Contacts. GET ?clienteId -> List<Contactos>; POST ?clienteId, body List<Contactos> -> Reply<bool>: the customer's new list.
                Map("Contactos/GetContacts", c => Contacts(c, c.Q("clienteId")).Select((k, i) => new JObject { ["email"] = k["email"], ["ButtonID"] = i }).ToList());
                Map("Contactos/PostContacts", c =>
                {
                    var r = Mine(c, "Cliente", "Cliente_id", c.Long("clienteId"));
                    var emails = (c.Body as JArray ?? new JArray()).Select(k => ((string)k["email"])?.Trim()).ToList();
                    if (r == null) return No("El cliente no existe");
                    if (emails.Any(e => !EmailOk(e))) return No("El correo no es válido");
                    if (emails.Distinct(StringComparer.OrdinalIgnoreCase).Count() < emails.Count) return No("El correo ya está en la lista");
                    lock (Store.Sync)
                    {
                        Contacts(c, (string)r["Cliente_id"]).ForEach(k => Store.Remove("Contactos", "contacto_id", k["contacto_id"]));
                        emails.ForEach(e => Store.Add("Contactos", new JObject { ["Cia_id"] = c.Cia, ["Cliente_id"] = r["Cliente_id"], ["email"] = e }, "contacto_id"));
                    }
                    return Reply.Of(true);
                });

                // Products. GET -> List<Producto>; GET ?busqueda&cantidad&indice&estado -> Reply<List<Producto>>; the "Active" list adds inactive ones on incluirInactivos.
                Map("Producto/GetProducts", c => c.Mine("Producto").Select(Product).ToList());
                Map("Producto/GetProductsPaging", c => Numbered(Store.Page(c, ByState(c, c.Mine("Producto")).Select(Product)), "button1ID"));
                Map("Producto/GetProductsPagingActive", c => Numbered(Store.Page(c, c.Mine("Producto").Where(p => c.Bool("incluirInactivos") || (bool)p["estado"]).Select(Product)), "button1ID"));
                // POST Producto -> Reply<bool>.
                Map("Producto/PostNewProduct", c => SaveProduct(c, true));
                Map("Producto/PostEditProduct", c => SaveProduct(c, false));
                Map("Producto/ActivateProduct", c => SetState(Mine(c, "Producto", "producto_id", c.Q("producto_id")), true));
                // POST ?producto_id -> Reply<bool>: deleted (true) when no document line nor price list names the product, else inactivated (false).
                Map("Producto/DeleteProduct", c =>
                {
                    var p = Mine(c, "Producto", "producto_id", c.Q("producto_id"));
                    if (p == null) return No("El producto no existe");
                    bool used = c.Mine("ProductoPrecio").Any(x => Store.Same(x["producto_id"], p["producto_id"])) || DocCollections.Any(n => c.Mine(n)
                        .Any(d => d.Properties().Where(q => q.Name.Contains("Detalle") && q.Value is JArray).SelectMany(q => q.Value).Any(l => Store.Same(l["producto_id"], p["producto_id"]))));
                    if (used) return SetState(p, false);
                    Store.Remove("Producto", "producto_id", p["producto_id"]);
                    return Reply.Of(true, 0, "Producto eliminado");
                });
                Map("Producto/GetUnits", c => Store.All("Unidad").Select(u => new JObject { ["id"] = (string)u["unidad_id"], ["name"] = u["codigo"] + " - " + u["descripcion"] }).ToList());
                // GET ?productId -> List<Impuestos>: the product's taxes.
                Map("Producto/GetTaxesProduct", c => (Mine(c, "Producto", "producto_id", c.Q("productId"))?["impuestos"] as JArray ?? new JArray())
                    .Select(id => Store.Find("Impuestos", "impuesto_id", (string)id)).Where(t => t != null).ToList());
                // POST [cia, [{producto_Id, impuesto_Id "0"}, {producto_Id, impuesto_Id, factorIVA}...]] -> Reply<string> "true": the product's new taxes.
                Map("Producto/SaveChangesListTaxesProduct", c =>
                {
                    var items = Dto(c) as JArray;
                    var p = items?.Count > 0 ? Mine(c, "Producto", "producto_id", (string)items[0]["producto_Id"]) : null;
                    if (p == null) return Reply.Fail("El producto no existe", "false");
                    var ids = items.Select(x => (string)x["impuesto_Id"]).Where(id => id != "0").ToList();
                    if (ids.Any(id => Store.Find("Impuestos", "impuesto_id", id) == null)) return Reply.Fail("El impuesto no existe", "false");
                    if (ids.Distinct().Count() < ids.Count) return Reply.Fail("El impuesto ya está en el producto", "false");
                    lock (Store.Sync) SetTaxes(p, ids);
                    return Reply.Of("true");
                });

                // Lookups.
                Map("Impuestos/GetTaxes", c => Store.All("Impuestos"));
                Map("Moneda/GetCoins", c => Store.All("Moneda"));
                Map("FormaDePago/GetFormaDePago", c => Store.All("FormaDePago"));
                // GET ?moneda -> Reply<TipoCambioBCCR>: the rate published today (Obj null when none).
                Map("Moneda/GetExchangeRateByDate", c => Store.All("TipoCambio").FirstOrDefault(t => Store.Same(t["moneda_id"], c.Q("moneda")) &&
                    Store.DateOf(t["fecha"])?.Date == DateTime.Today) is JObject t ? Reply.Of(new JObject { ["venta"] = t["venta"] }) : Reply.Of(null, 0, "Sin tipo de cambio para hoy"));
                // GET -> Reply<string>: the latest dollar sale rate.
                Map("Moneda/GetExchangeRateBCCR", c => Store.All("TipoCambio").Where(t => Store.Same(t["moneda_id"], "USD")).OrderBy(t => Store.DateOf(t["fecha"])).LastOrDefault()
                    is JObject t ? Reply.Of((string)t["venta"]) : Reply.Fail("Sin tipo de cambio"));

                // CABYS. GET ?categoria_id&categoriaNo -> Reply<List<TypeCodecabys>>: level 1, or the level 2 under categoria_id.
                Map("Producto/GetCategories", c => Reply.Of(Store.All("TypeCodecabys").Where(t => Store.Same(t["categoria"], c.Q("categoriaNo")) &&
                    (c.Q("categoriaNo") == "1" || ((string)t["codigo"]).StartsWith(c.Q("categoria_id") ?? ""))).ToList()));
                // GET ?search&cantidad&indice&category -> Reply<List<CodeCabys>>.
                Map("Producto/GetCodecabysPaging", c => Numbered(Store.Page(c, Store.All("CodeCabys").Where(k => ((string)k["codigo"]).StartsWith(c.Q("category") ?? ""))
                    .Select(k => new JObject { ["codigo"] = k["codigo"], ["descripcion"] = k["descripcion"], ["impuesto"] = k["impuesto"] })), "buttonID"));

                // Economic activities: the catalogue (gen_actividadesEconomicas) and the company's (CodeActivity, descripcion "Actividad Principal"/"Actividad Secundaria").
                Map("ActividadEconomica/GetActividadEconomica", c => c.Mine("CodeActivity").Select(a => new JObject
                    { ["codigo"] = a["codigo"], ["nombre"] = a["nombre"], ["descripcion"] = a["descripcion"] }).ToList());
                Map("ActividadEconomica/GetListActivityEconomic", c => Numbered(Store.Page(c, Store.All("gen_actividadesEconomicas").Select(a => (JObject)a.DeepClone())), "buttonID"));
                Map("CodeActivity/GetActivitiesPaging", c => Numbered(Store.Page(c, Store.All("gen_actividadesEconomicas").Select(a => (JObject)a.DeepClone())), "buttonID"));
                Map("CodeActivity/GetActivitiesEconomics", c => Reply.Of(c.Mine("CodeActivity").Select(a => new JObject
                {
                    ["codigo"] = a["codigo"], ["nombre"] = a["nombre"], ["descripcion"] = a["descripcion"],
                    ["gen_actividadesEconomicas"] = new JObject { ["codigo"] = a["codigo"], ["nombre"] = a["nombre"] }
                }).ToList()));
                // POST ?codigo -> Reply<bool>: the catalogue activity becomes the company's principal one.
                Map("CodeActivity/EditCodeActivity", c =>
                {
                    var cat = Store.Find("gen_actividadesEconomicas", "codigo", c.Q("codigo"));
                    if (cat == null) return No("La actividad no existe");
                    lock (Store.Sync)
                    {
                        c.Mine("CodeActivity").ToList().ForEach(a => a["descripcion"] = "Actividad Secundaria");
                        var own = c.Mine("CodeActivity").FirstOrDefault(a => Store.Same(a["codigo"], cat["codigo"]))
                            ?? Store.Add("CodeActivity", new JObject { ["Cia_id"] = c.Cia, ["codigo"] = cat["codigo"], ["nombre"] = cat["nombre"] }, "actividad_id");
                        own["descripcion"] = "Actividad Principal";
                    }
                    return Reply.Of(true);
                });
                Map("CodeActivity/DeleteActivityEconomic", c =>
                {
                    var own = c.Mine("CodeActivity").FirstOrDefault(a => Store.Same(a["codigo"], c.Q("codigo")));
                    if (own == null) return No("La actividad no es de la compañía");
                    if ((string)own["descripcion"] == "Actividad Principal") return No("No se puede eliminar la actividad principal");
                    Store.Remove("CodeActivity", "actividad_id", own["actividad_id"]);
                    return Reply.Of(true);
                });
                // POST [cia, {codigoActividad}] -> Reply<string> whose Msg is the JSON of a Reply<string> that tells whether it was added.
                Map("CodeActivity/PostAddActivityEconomic", c =>
                {
                    var dto = Dto(c) as JObject;
                    if (dto == null) return Reply.Fail("Datos incompletos");
                    var cat = Store.Find("gen_actividadesEconomicas", "codigo", (string)dto["codigoActividad"]);
                    bool ok = cat != null && !c.Mine("CodeActivity").Any(a => Store.Same(a["codigo"], cat["codigo"]));
                    if (ok) lock (Store.Sync) Store.Add("CodeActivity", new JObject { ["Cia_id"] = c.Cia, ["codigo"] = cat["codigo"], ["nombre"] = cat["nombre"], ["descripcion"] = "Actividad Secundaria" }, "actividad_id");
                    return Reply.Of("", 0, JsonConvert.SerializeObject(ok ? Reply.Of("", 0, "Actividad agregada") : Reply.Fail("Error al intentar agregar la nueva referencia")));
                });

                // Price lists (Precio) and the prices of their products (ProductoPrecio).
                Map("Prices/GetListPrices", c => Store.Page(c, c.Mine("Precio").Select(p => new JObject { ["precio_id"] = p["precio_id"], ["nombre"] = p["nombre"], ["moneda_id"] = p["moneda_id"] })));
                Map("Prices/GetListProductsPrices", c =>
                {
                    var list = Mine(c, "Precio", "precio_id", c.Long("precio_id"));
                    return Store.Page(c, c.Mine("ProductoPrecio").Where(x => list != null && Store.Same(x["precio_id"], list["precio_id"])).Select(x => new JObject
                    {
                        ["precio_id"] = x["precio_id"], ["producto_id"] = x["producto_id"], ["nombre"] = Mine(c, "Producto", "producto_id", (string)x["producto_id"])?["nombre"],
                        ["moneda_id"] = list["moneda_id"], ["precio"] = x["precio"], ["PrecioShow"] = list["moneda_id"] + " " + ((decimal)x["precio"]).ToString("N2", Inv)
                    }));
                });
                // POST [cia, ModeloPrecios] -> Reply<bool>.
                Map("Prices/PostNewPrice", c => SavePriceList(c, true));
                Map("Prices/PostEditPrice", c => SavePriceList(c, false));
                Map("Prices/DeletePrice", c =>
                {
                    var list = Mine(c, "Precio", "precio_id", c.Long("precio_id"));
                    if (list == null) return No("La lista de precios no existe");
                    lock (Store.Sync)
                    {
                        Store.Remove("Precio", "precio_id", list["precio_id"]);
                        c.Mine("ProductoPrecio").Where(x => Store.Same(x["precio_id"], list["precio_id"])).ToList().ForEach(x => Store.Remove("ProductoPrecio", "id", x["id"]));
                        c.Mine("Cliente").Where(r => Store.Same(r["precio_id"], list["precio_id"])).ToList().ForEach(r => r["precio_id"] = null);
                    }
                    return Reply.Of(true);
                });
                // POST [cia, ModeloProductosPrecios] -> Reply<bool>.
                Map("Prices/PostAddProductPrice", c => SaveProductPrice(c, true));
                Map("Prices/PostUpdateProductPrice", c => SaveProductPrice(c, false));
                Map("Prices/DeleteProductPrice", c => ProductPrice(c, c.Long("precio_id"), c.Long("producto_id")) is JObject x && Store.Remove("ProductoPrecio", "id", x["id"])
                    ? Reply.Of(true) : No("El producto no está en la lista"));
            }

            /// <summary>A refusal that the app reads as Reply&lt;bool&gt; (Obj false, not null).</summary>
            internal static Reply No(string msg) => Reply.Fail(msg, false);

            /// <summary>The second item of a posted [cia, dto] when the cia is the caller's company.</summary>
            static JToken Dto(Call c) => c.Body is JArray a && a.Count > 1 && Store.Same(a[0], c.Cia) ? a[1] : null;

            static JObject Mine(Call c, string collection, string idField, object id) => c.Mine(collection).FirstOrDefault(r => Store.Same(r[idField], id));

            static IEnumerable<JObject> ByState(Call c, IEnumerable<JObject> items) => c.Int("estado", 100) switch
            {
                1 => items.Where(r => (bool)r["estado"]),
                0 => items.Where(r => !(bool)r["estado"]),
                _ => items
            };

            /// <summary>Gives each record of the page its position (the rows' ClassId).</summary>
            static Reply Numbered(Reply page, string field)
            {
                int i = 0;
                foreach (JObject r in (JArray)page.Obj) r[field] = i++;
                return page;
            }

            static JObject WithState(JObject r)
            {
                var o = (JObject)r.DeepClone();
                o["tipoEstado"] = (bool)r["estado"] ? "Activo" : "Inactivo";
                return o;
            }

            static JObject Customer(JObject r) => WithState(r);

            static JObject Product(JObject r)
            {
                var o = WithState(r);
                o.Remove("impuestos");
                return o;
            }

            static Reply SetState(JObject r, bool estado)
            {
                if (r == null) return No("El registro no existe");
                lock (Store.Sync) r["estado"] = estado;
                return Reply.Of(estado, 0, estado ? "Activado" : "Inactivado");
            }

            static List<JObject> Contacts(Call c, string clienteId) => c.Mine("Contactos").Where(k => Store.Same(k["Cliente_id"], clienteId)).ToList();

            static string Percent(JToken t) => decimal.TryParse((string)t, NumberStyles.Any, Inv, out var d) ? d.ToString("0.0#", Inv) : "0.0";

            /// <summary>Creates or updates (by cliente_id) a customer from a ModeloEditarCliente, with the identification rules of its type.</summary>
            static Reply SaveCustomer(Call c, bool nuevo)
            {
                var b = c.Body as JObject;
                var r = nuevo ? null : Mine(c, "Cliente", "Cliente_id", (long?)b?["cliente_id"] ?? 0);
                if (b == null || (!nuevo && r == null)) return No("El cliente no existe");
                string nombre = ((string)b["nombre"])?.Trim(), tipo = (string)b["identificacionTipo"], id = ((string)b["identificacion"])?.Trim();
                string codigo = ((string)b["codigo"])?.Trim(), email = ((string)b["email"])?.Trim();
                decimal porcentaje = (decimal?)b["exoneracion_porcentaje_compra"] ?? 0;
                long precio = long.TryParse((string)b["precio_id"], out var n) ? n : 0;
                var others = c.Mine("Cliente").Where(x => x != r).ToList();
                if (string.IsNullOrEmpty(nombre)) return No("Debe indicar el nombre");
                if (Store.Find("TipoId", "id", tipo) == null || !Docs.IdOk(tipo, id)) return No("La identificación no corresponde a su tipo");
                if (!string.IsNullOrEmpty(email) && !EmailOk(email)) return No("El correo no es válido");
                if (others.Any(x => Store.Same(x["identificacion"], id))) return No("Ya existe un cliente con esa identificación");
                if (!string.IsNullOrEmpty(codigo) && others.Any(x => Store.Same(x["codigo"], codigo))) return No("Ya existe un cliente con ese código");
                if (precio != 0 && Mine(c, "Precio", "precio_id", precio) == null) return No("La lista de precios no existe");
                if (porcentaje < 0 || porcentaje > 100) return No("El porcentaje de exoneración no es válido");
                if (porcentaje > 0 && string.IsNullOrEmpty((string)b["exoneracion_numero_documento"])) return No("Debe indicar el documento de exoneración");
                lock (Store.Sync)
                {
                    r ??= Store.Add("Cliente", new JObject { ["Cia_id"] = c.Cia, ["Cliente_id"] = 0, ["estado"] = true }, "Cliente_id");
                    r["codigo"] = codigo;
                    r["nombre"] = nombre;
                    r["identificacionTipo"] = tipo;
                    r["identificacion"] = id;
                    r["email"] = email;
                    r["telefonos"] = b["telefonos"];
                    r["direccion"] = b["direccion"];
                    r["descuento"] = (decimal?)b["descuento"] ?? 0;
                    r["precio_id"] = precio == 0 ? null : precio;
                    foreach (string f in new[] { "exoneracion_tipo_documento", "exoneracion_numero_documento", "exoneracion_nombre_institucion", "exoneracion_fecha_emision" })
                    {
                        r[f] = porcentaje > 0 ? b[f] : "";
                    }
                    r["exoneracion_porcentaje_compra"] = Percent(porcentaje.ToString(Inv));
                }
                return Reply.Of(true);
            }

            /// <summary>Creates or updates (by producto_id) a product from a Producto; a CABYS code of the services sections (5-9) makes it a service.</summary>
            static Reply SaveProduct(Call c, bool nuevo)
            {
                var b = c.Body as JObject;
                var p = nuevo ? null : Mine(c, "Producto", "producto_id", (string)b?["producto_id"]);
                if (b == null || (!nuevo && p == null)) return No("El producto no existe");
                string nombre = ((string)b["nombre"])?.Trim(), codigo = ((string)b["codigo"])?.Trim(), cabys = ((string)b["segundo_codigo"])?.Trim() ?? "";
                string impuesto = (string)b["impuesto_id"] ?? "0";
                decimal precio = (decimal?)b["precio"] ?? 0;
                if (string.IsNullOrEmpty(nombre)) return No("Debe indicar el nombre");
                if (string.IsNullOrEmpty(codigo)) return No("Debe indicar el código");
                if (c.Mine("Producto").Any(x => x != p && Store.Same(x["codigo"], codigo))) return No("Ya existe un producto con ese código");
                if (cabys.Length != 13 || !cabys.All(char.IsDigit)) return No("El código CABYS debe tener 13 dígitos");
                if (Store.Find("Unidad", "unidad_id", (int?)b["unidad_id"] ?? 0) == null) return No("Debe indicar la unidad");
                if (Store.Find("Moneda", "moneda_id", (string)b["moneda_id"]) == null) return No("Debe indicar la moneda");
                if (precio < 0) return No("El precio no puede ser negativo");
                if (impuesto != "0" && Store.Find("Impuestos", "impuesto_id", impuesto) == null) return No("El impuesto no existe");
                lock (Store.Sync)
                {
                    p ??= Store.Add("Producto", new JObject { ["Cia_id"] = c.Cia, ["producto_id"] = 0, ["estado"] = true, ["impuestos"] = new JArray() }, "producto_id");
                    foreach (string f in new[] { "descripcion", "codigoActividad", "unidad_id", "tipo", "moneda_id", "exoneracion_tipo_documento",
                        "exoneracion_numero_documento", "exoneracion_nombre_institucion", "exoneracion_fecha_emision" })
                    {
                        p[f] = b[f];
                    }
                    p["codigo"] = codigo;
                    p["nombre"] = nombre;
                    p["segundo_codigo"] = cabys;
                    p["esServicio"] = cabys[0] >= '5';
                    p["precio"] = precio;
                    p["porcentajeExoneracion"] = Percent(b["porcentajeExoneracion"]);
                    var taxes = ((JArray)p["impuestos"]).Select(t => (string)t).Where(t => t != impuesto).ToList();
                    if (impuesto != "0") taxes.Insert(0, impuesto);
                    SetTaxes(p, taxes);
                }
                return Reply.Of(true);
            }

            /// <summary>The product's taxes; the first one (or the exempt tax, Codigo "10") is its main tax.</summary>
            internal static void SetTaxes(JObject p, List<string> ids)
            {
                var main = ids.Select(id => Store.Find("Impuestos", "impuesto_id", id)).FirstOrDefault(t => t != null) ?? Store.Find("Impuestos", "Codigo", "10");
                p["impuestos"] = new JArray(ids);
                p["impuesto_id"] = main["impuesto_id"];
                p["codigoImpuesto"] = main["Codigo"];
                p["impuestoTipo_id"] = main["impuestoTipo_id"];
                p["montoImpuesto"] = ((decimal)main["monto"]).ToString("0");
            }

            static Reply SavePriceList(Call c, bool nueva)
            {
                var dto = Dto(c) as JObject;
                var list = nueva ? null : Mine(c, "Precio", "precio_id", (long?)dto?["precio_id"] ?? 0);
                string nombre = ((string)dto?["nombre"])?.Trim();
                if (dto == null || (!nueva && list == null)) return No("La lista de precios no existe");
                if (string.IsNullOrEmpty(nombre)) return No("Debe indicar el nombre");
                if (c.Mine("Precio").Any(x => x != list && Store.Same(x["nombre"], nombre))) return No("Ya existe una lista con ese nombre");
                if (Store.Find("Moneda", "moneda_id", (string)dto["moneda_id"]) == null) return No("Debe indicar la moneda");
                lock (Store.Sync)
                {
                    list ??= Store.Add("Precio", new JObject { ["Cia_id"] = c.Cia, ["precio_id"] = 0 }, "precio_id");
                    list["nombre"] = nombre;
                    list["moneda_id"] = dto["moneda_id"];
                }
                return Reply.Of(true);
            }

            static JObject ProductPrice(Call c, long precio, long producto) =>
                c.Mine("ProductoPrecio").FirstOrDefault(x => Store.Same(x["precio_id"], precio) && Store.Same(x["producto_id"], producto));

            static Reply SaveProductPrice(Call c, bool nuevo)
            {
                var dto = Dto(c) as JObject;
                long precio = (long?)dto?["precio_id"] ?? 0, producto = (long?)dto?["producto_id"] ?? 0;
                decimal monto = (decimal?)dto?["precio"] ?? -1;
                var x = ProductPrice(c, precio, producto);
                if (Mine(c, "Precio", "precio_id", precio) == null) return No("La lista de precios no existe");
                if (Mine(c, "Producto", "producto_id", producto) == null) return No("El producto no existe");
                if (nuevo == (x != null)) return No(nuevo ? "El producto ya está en la lista" : "El producto no está en la lista");
                if (monto < 0) return No("El precio no puede ser negativo");
                lock (Store.Sync) (x ?? Store.Add("ProductoPrecio", new JObject { ["Cia_id"] = c.Cia, ["precio_id"] = precio, ["producto_id"] = producto }, "id"))["precio"] = monto;
                return Reply.Of(true);
            }
        }
    }
}
