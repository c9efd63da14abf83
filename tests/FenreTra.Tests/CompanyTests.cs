// Part of the tests: inventory link, reports and downloads, settings, companies, company tabs and activities.
using System.Text;
using FenreTraApi;
using Newtonsoft.Json.Linq;
using Plugin.SecureStorage;
using Xunit;

namespace FenreTra.Tests
{
    /// <summary>
    /// Joins the xUnit collection named "server", so these tests share that collection's
    /// ServerFixture and do not run in parallel with other tests in it.
    /// </summary>
    [Collection("server")]
    public class CompanyTests : AppTest
    {
        /// <summary>
        /// Hands the shared server fixture to AppTest, which supplies Do, Store, Boot, SignIn and
        /// Server to every test here.
        /// </summary>
        public CompanyTests(ServerFixture server) : base(server)
        {
        }

        // A new account (its own company, so the seeded data stays as it is), signed in; returns its company id.
        long NewAccount()
        {
            string email = "c" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@prueba.cr";
            using var http = new HttpClient();
            var body = new JObject { ["nombre"] = "Cuenta " + email.Substring(0, 5), ["identificacionTipo"] = "02", ["identificacion"] = "3101222333", ["email"] = email, ["password"] = "clave123" };
            // The call blocks on .Result, and EnsureSuccessStatusCode throws on any non-success
            // status, so a failed registration stops the test before any screen step runs.
            http.PostAsync(Server.Url + "prodv3/api/Cuenta/Register", new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            // The app is started only after the account exists on the server, and the sign-in
            // steps that follow use the same email and password that were just registered.
            Boot();
            Do("type txtEmail " + email);
            Do("type txtPassword clave123");
            Do("tap btnLogin");
            // The company id comes from the Usuario row whose Email matches, cast to long for
            // later Store lookups and Cia_id comparisons.
            return (long)Store.Find("Usuario", "Email", email)["Cia_id"];
        }

        // The new company's inventory: two warehouses, two suppliers, a family with a subfamily, a linked configuration
        // (warehouse 1, supplier 1) and the inventory products given.
        static void Inventory(long cia, params string[] codes)
        {
            // Warehouse 1 and supplier 1 are what the configuration below points at, so the
            // screens first show "Bodega norte" and "Proveedor Uno", and tests then switch to id
            // 2.
            Store.Add("Bodega", new JObject { ["Cia_id"] = cia, ["idBodega"] = 1, ["descripcion"] = "Bodega norte" });
            Store.Add("Bodega", new JObject { ["Cia_id"] = cia, ["idBodega"] = 2, ["descripcion"] = "Bodega sur" });
            Store.Add("Proveedor", new JObject { ["Cia_id"] = cia, ["id_Proveedor"] = 1, ["tipo"] = 1, ["nombre"] = "Proveedor Uno", ["identificacion"] = "3101000001" });
            Store.Add("Proveedor", new JObject { ["Cia_id"] = cia, ["id_Proveedor"] = 2, ["tipo"] = 1, ["nombre"] = "Proveedor Dos", ["identificacion"] = "3101000002" });
            Store.Add("Familia", new JObject { ["Cia_id"] = cia, ["id_Familia"] = 1, ["descripcion"] = "Bebidas" });
            Store.Add("Subfamilia", new JObject { ["Cia_id"] = cia, ["id_Familia"] = 1, ["id_Subfamilia"] = 1, ["descripcion"] = "Jugos" });
            // The configuration points cia_idSincronizar at the same company, and the extra
            // argument names the key field Store fills in for the new row.
            Store.Add("ConfiguracionInventarios", new JObject { ["Cia_id"] = cia, ["afectaInventarios"] = true, ["cia_idSincronizar"] = cia, ["id_Bodega"] = 1, ["id_Proveedor"] = 1 }, "configuracion_id");
            foreach (string code in codes)
            {
                // Every inventory product gets sale price 1500, which the sync test later expects
                // on a product created from it.
                Store.Add("ProductoInventario", new JObject { ["Cia_id"] = cia, ["codigo"] = code, ["descripcion"] = "Jugo " + code, ["precio_Venta"] = 1500, ["impuestoVentas"] = 13 });
            }
        }

        /// <summary>
        /// Default currency is CRC and price 1000; a product with the same code as an inventory
        /// product keeps that code out of the inventory sync list.
        /// </summary>
        static void Product(long cia, string code, string moneda = "CRC") =>
            Store.Add("Producto", new JObject { ["Cia_id"] = cia, ["codigo"] = code, ["nombre"] = "Producto " + code, ["precio"] = 1000, ["moneda_id"] = moneda, ["esServicio"] = false, ["estado"] = true, ["tipoEstado"] = "Activo" }, "producto_id");

        /// <summary>
        /// Returns the company's inventory configuration row, or null once it has been deleted, as
        /// the deletion test asserts.
        /// </summary>
        static JObject Config(long cia) => Store.Find("ConfiguracionInventarios", "Cia_id", cia);

        /// <summary>
        /// Every screen is reached from the drawer menu, and the text returned is the screen after
        /// the selection, which callers assert on.
        /// </summary>
        string Open(string item)
        {
            Do("menu");
            return Do("select navigationDrawerList " + item);
        }

        /// <summary>
        /// Always edits the first row of the company list, which for a fresh account is its own
        /// company, then opens the named tab and returns its screen text.
        /// </summary>
        string Tab(string tab)
        {
            Open("Empresas");
            Do("tap ltvCompanies 1 edit.png");
            return Do("tap " + tab);
        }

        // Answers the dialog on screen after checking its text.
        void Said(string screen, string text)
        {
            // Only the first line that starts with "dialog: " is searched, so text elsewhere on
            // screen cannot satisfy the check; with no such line the whole screen is searched.
            Assert.Contains(text, screen.Split('\n').FirstOrDefault(l => l.StartsWith("dialog: ")) ?? screen);
            Do("answer Aceptar");
        }

        [Fact]
        public void InventoryConfigurationSavedAndShownAgain()
        {
            // A fresh account is used because saving changes this company's inventory
            // configuration.
            long cia = NewAccount();
            Inventory(cia);
            var screen = Tab("Inventarios");
            Assert.Contains("Proveedor Uno", screen);
            // The seeded configuration must show as the current supplier and warehouse before any
            // change.
            Assert.Contains("Bodega norte {", screen);
            Do("tap btnProvider");
            Do("select ltvProvider 2");
            Do("pick Seleccione la bodega Bodega sur");
            Said(Do("tap Guardar datos"), "La configuración de inventarios se guardó correctamente.");
            // The stored configuration must follow both choices: supplier 2 and warehouse 2.
            Assert.Equal(2, (long)Config(cia)["id_Proveedor"]);
            Assert.Equal(2, (long)Config(cia)["id_Bodega"]);
            // Leaving and re-entering the company tab makes the screen reload the stored values
            // instead of keeping the ones on the form.
            Do("back");
            Do("tap ltvCompanies 1 edit.png");
            screen = Do("tap Inventarios");
            Assert.Contains("Proveedor Dos", screen);
            Assert.Contains("Bodega sur {", screen);
            // Toggling the switch and then saving is refused with the message below.
            Do("check afectaInventariosSwitch");
            Said(Do("tap Guardar datos"), "Debe activar la afectación de inventarios.");
        }

        [Fact]
        public void InventoryConfigurationDeletedThenMadeAgainAfterRepeatedCodes()
        {
            long cia = NewAccount();
            // The two inventory product codes differ only by letter case.
            Inventory(cia, "DUP", "dup");
            Tab("Inventarios");
            var screen = Do("tap Eliminar");
            // Deleting removes the configuration row at once, and the tab no longer shows its
            // supplier.
            Assert.Null(Config(cia));
            Assert.DoesNotContain("Proveedor Uno", screen);
            Do("check afectaInventariosSwitch");
            Do("tap picker.png");
            Do("tap ltvModalCompanies 1 go.png");
            // Validation runs in order: the warehouse is asked for first, then the supplier once a
            // warehouse is picked.
            Said(Do("tap Guardar datos"), "Seleccione la bodega");
            Do("pick Seleccione la bodega Bodega norte");
            Said(Do("tap Guardar datos"), "Seleccione el proveedor");
            // The form is left and reopened so the complete attempt starts from a clean tab.
            Do("back");
            Do("tap ltvCompanies 1 edit.png");
            Do("tap Inventarios");
            Do("check afectaInventariosSwitch");
            Do("tap picker.png");
            Do("tap ltvModalCompanies 1 go.png");
            Do("pick Seleccione la bodega Bodega norte");
            Do("tap btnProvider");
            Do("select ltvProvider 1");
            // Saving with every field set stays on the Inventarios screen and writes nothing yet;
            // the row only appears after the dialog is accepted with Aceptar.
            Assert.Contains("== Inventarios ==", Do("tap Guardar datos"));
            Assert.Null(Config(cia));
            Said(Do("tap Aceptar"), "La configuración de inventarios se guardó correctamente.");
            Assert.Equal(1, (long)Config(cia)["id_Proveedor"]);
        }

        [Fact]
        public void ProductSentToInventoryWithFamily()
        {
            long cia = NewAccount();
            Inventory(cia);
            Product(cia, "JUG-1");
            Open("Productos");
            Do("tap ltvProducts 1 convert.png");
            // Saving without a family is refused, so the family and subfamily pickers must be
            // filled first.
            Said(Do("tap Guardar"), "Debe seleccionar una opción de la lista.");
            Do("pick FamiliaPicker Bebidas");
            Do("pick SubfamiliaPicker Jugos");
            Do("type Costo 600");
            Said(Do("tap Guardar"), "El producto se creó correctamente.");
            // Single throws unless exactly one inventory product exists for this company, and
            // Inventory was called with no codes, so only the one just sent can match.
            var sent = Store.All("ProductoInventario").Single(p => Store.Same(p["Cia_id"], cia));
            Assert.Equal("JUG-1", (string)sent["codigo"]);
            // The subfamily id is compared as the string "1", the id of "Jugos" set up by
            // Inventory.
            Assert.Equal("1", (string)sent["id_Subfamilia"]);
            Assert.Equal(600m, (decimal)sent["costo_UV"]);
        }

        [Fact]
        public void ProductsSyncedOneEditedAndAll()
        {
            long cia = NewAccount();
            // INV-4 also exists as a product, so only three inventory rows are offered for syncing
            // and INV-4 is not listed.
            Inventory(cia, "INV-1", "INV-2", "INV-3", "INV-4");
            Product(cia, "INV-4");
            Open("Productos");
            var screen = Do("tap downloadReports.png");
            Assert.Contains("ltvProductsInventories: 3 rows", screen);
            Assert.DoesNotContain("INV-4", screen);
            // Returns this company's product with the given code, or null when it has not been
            // synced yet.
            JObject Synced(string code) => Store.All("Producto").FirstOrDefault(p => Store.Same(p["Cia_id"], cia) && Store.Same(p["codigo"], code));
            // Converting the first row as it stands gives a product named after the inventory
            // description, "Jugo INV-1".
            Said(Do("tap ltvProductsInventories 1 convert.png"), "El producto se creó correctamente.");
            Assert.Equal("Jugo INV-1", (string)Synced("INV-1")["nombre"]);
            // The second row is edited before syncing, so its product takes USD and price 12
            // instead of the inventory values.
            Do("tap ltvProductsInventories 2 edit.png");
            Do("pick Seleccione la moneda Dólar estadounidense");
            Do("type Ingrese el precio 12");
            Said(Do("tap Sincronizar"), "El producto se creó correctamente.");
            Assert.Equal("USD", (string)Synced("INV-2")["moneda_id"]);
            Assert.Equal(12m, (decimal)Synced("INV-2")["precio"]);
            // The per-row actions leave INV-3 unsynced; only "Sincronizar all" creates it, with
            // the inventory price of 1500.
            Assert.Null(Synced("INV-3"));
            Said(Do("tap Sincronizar all"), "El producto se creó correctamente.");
            Assert.Equal(1500m, (decimal)Synced("INV-3")["precio"]);
        }

        [Fact]
        public void ReportCategoriesListTheirReports()
        {
            // These report tests use the seeded account, whose company id is 1.
            SignIn();
            var screen = Open("Reportes");
            // Categories are listed as numbered lines, and the first line ends with "Generales".
            Assert.Contains("Generales\n  2. Ingresos\n  3. Cuentas por cobrar\n  4. Gastos", screen);
            // Each category opens its own report list: Generales holds two reports and Cuentas por
            // cobrar holds four.
            screen = Do("select ltvCategoryReports Generales");
            Assert.Contains("Listado de Clientes", screen);
            Assert.Contains("ltvReports: 2 rows", screen);
            Do("back");
            Assert.Contains("ltvReports: 4 rows", Do("select ltvCategoryReports Cuentas por cobrar"));
        }

        [Fact]
        public void ListReportsRequestedAndDownloaded()
        {
            SignIn();
            Open("Reportes");
            Do("select ltvCategoryReports Generales");
            // Each request is confirmed by a dialog saying the file is being generated; the Excel
            // for row 2 is asked for before the PDF for row 1.
            Said(Do("tap ltvReports 2 excel.png"), "se está generando");
            Said(Do("tap ltvReports 1 pdf.png"), "se está generando");
            // The later request is listed first, so notification 1 is Listado de Clientes and
            // notification 2 is Listado de Productos.
            var screen = Do("tap Descargar reportes");
            Assert.Contains("1. Listado de Clientes", screen);
            Assert.Contains("2. Listado de Productos", screen);
            // The Excel notification is saved to the device, while the PDF notification opens in
            // the PDF viewer.
            Said(Do("select ltvNotifications 2"), "El documento se descargó correctamente.");
            screen = Do("select ltvNotifications 1");
            Assert.StartsWith("== Visor de PDF ==", screen);
            // Every seeded client of company 1 must appear in the PDF by its identification
            // number.
            foreach (var c in Store.All("Cliente").Where(c => Store.Same(c["Cia_id"], 1)))
            {
                Assert.Contains((string)c["identificacion"], screen);
            }
        }

        [Fact]
        public void FilteredReportsFromTheirPopup()
        {
            SignIn();
            Open("Reportes");
            Do("select ltvCategoryReports Ingresos");
            Do("tap ltvReports 5 pdf.png");
            // This report needs a client; typing part of the name fills the picker's choices
            // before the full name is picked.
            Said(Do("tap Generar"), "Debe seleccionar un cliente.");
            Do("type customerPicker Comer");
            Do("pick customerPicker Comercial La Sabana S.A.");
            Said(Do("tap Generar"), "se está generando");
            Do("tap ltvReports 1 pdf.png");
            // Report 1 is filtered by currency, so only colón documents are expected in it.
            Do("pick coinPicker Colón costarricense");
            Said(Do("tap Generar"), "se está generando");
            Do("tap Descargar reportes");
            // The document list was requested last, so it is notification 1 and the client report
            // is notification 2.
            var screen = Do("select ltvNotifications 1");
            Assert.Contains("Listado de Documentos - Demo", screen);
            // The expected set is invoices, tickets and every Document whose Tipo is not "RC",
            // kept to company 1, Estado other than 6 and currency CRC; each consecutive number
            // must appear in the PDF.
            var issued = Store.All("Factura").Concat(Store.All("Tiquete")).Concat(Store.All("Document").Where(d => (string)d["Tipo"] != "RC"))
                .Where(d => Store.Same(d["Cia_id"], 1) && (int)d["Estado"] != 6 && (string)d["Moneda_id"] == "CRC").ToList();
            Assert.All(issued, d => Assert.Contains((string)d["Consecutivo"], screen));
            Do("back");
            Do("tap Descargar reportes");
            screen = Do("select ltvNotifications 2");
            Assert.Contains("Comercial La Sabana", screen);
            // The client report must hold only the chosen client, so another client's name must
            // not appear.
            Assert.DoesNotContain("Rodriguez", screen);
        }

        [Fact]
        public void StartPageChosenInSettingsAfterNextSignIn()
        {
            SignIn();
            Open("Configuración");
            // The chosen start page only takes effect at the next sign-in, so the test signs out
            // and back in.
            Do("check Tiquete");
            Open("Cerrar sesión");
            Do("type txtEmail demo@fenretra.test");
            Do("type txtPassword demo1234");
            Assert.StartsWith("== Tiquetes ==", Do("tap btnLogin"));
        }

        [Fact]
        public void DocumentFormatsKeptOnTheDevice()
        {
            SignIn();
            Open("Configuración");
            Do("pick Seleccione la plantilla de factura Plantilla 2");
            Said(Do("tap Guardar"), "Los formatos se guardaron correctamente.");
            // Choosing "Plantilla 2" stores the report name "ReporteFactura4" in secure storage
            // under SelectedFormatInvoice.
            Assert.Equal("ReporteFactura4", CrossSecureStorage.Current.GetValue("SelectedFormatInvoice"));
            Do("pick Seleccione la plantilla de proforma Personalizado");
            Do("type Proforma_1");
            // A custom proforma is refused here with the message below, and the stored proforma
            // format afterwards is "ReporteProforma2".
            Said(Do("tap Guardar"), "Debe ingresar el nombre del formato personalizado de proforma.");
            Assert.Equal("ReporteProforma2", CrossSecureStorage.Current.GetValue("SelectedFormatProforma"));
        }

        [Fact]
        public void DefaultFormatChoiceKept()
        {
            SignIn();
            Open("Configuración");
            Do("check Punto de venta");
            // The radio writes the key "defaultFormart" at once, without a Guardar, and choosing
            // Predeterminado removes the key so it reads back as null.
            Assert.Equal("Punto de Venta", CrossSecureStorage.Current.GetValue("defaultFormart"));
            Open("Facturas");
            // Leaving for another screen and coming back shows the stored choice still selected.
            Assert.Contains("radio [Punto de venta]: on", Open("Configuración"));
            Do("check Predeterminado");
            Assert.Null(CrossSecureStorage.Current.GetValue("defaultFormart"));
        }

        [Fact]
        public void InvoiceFormatsFromSettingsUsedByPreviewAndIssuedInvoice()
        {
            long cia = NewAccount();
            // The new company gets copies of a named seeded client and product and of the first
            // activity of company 1; a null name matches any row.
            foreach (var (kind, field, name) in new[] { ("Cliente", "Cliente_id", "María Rodríguez Mora"), ("Producto", "producto_id", "Agua mineral 600 ml"), ("CodeActivity", "actividad_id", null) })
            {
                // DeepClone keeps the seeded row as it is; the copy is moved to the new company
                // and its id field is zeroed before Store.Add is given that field's name.
                var copy = (JObject)Store.All(kind).First(r => Store.Same(r["Cia_id"], 1) && (name == null || Store.Same(r["nombre"], name))).DeepClone();
                copy["Cia_id"] = cia;
                copy[field] = 0;
                Store.Add(kind, copy, field);
            }
            Open("Configuración");
            Do("check Punto de venta");
            Do("pick Seleccione la plantilla de factura Punto de Venta");
            Said(Do("tap Guardar"), "Los formatos se guardaron correctamente.");
            Open("Facturas");
            Do("tap add.png");
            Do("tap Agregar cliente");
            Do("select ltvCustomers María");
            Do("tap Agregar producto");
            Do("select ltvProduct Agua");
            Do("tap Agregar producto");
            // The preview must use the point-of-sale layout, with a TOTAL line and no "Correo:"
            // line.
            var screen = Do("tap Vista previa del formato");
            Assert.Contains("TOTAL", screen);
            Assert.DoesNotContain("Correo:", screen);
            Do("back");
            // Creating the invoice raises two dialogs in turn; the screen after the second answer
            // is the issued invoice, which must use the same layout as the preview.
            Do("tap Crear factura");
            Do("answer Aceptar");
            screen = Do("answer Aceptar");
            Assert.Contains("TOTAL", screen);
            Assert.DoesNotContain("Correo:", screen);
        }

        [Fact]
        public void CompanyCreatedAndListed()
        {
            NewAccount();
            Open("Empresas");
            Do("tap add.png");
            // Validation goes field by field: the name is checked first, and the neighbourhood is
            // checked after the address pickers.
            Said(Do("tap Guardar"), "Debe ingresar el nombre.");
            Do("type Ingrese el nombre Sucursal Sur S.A.");
            Do("type Ingrese el nombre comercial Sucursal Sur");
            Do("type Ingrese el número de identificación 3101444555");
            Do("pick Seleccione la provincia San José");
            Do("pick Seleccione el cantón Escazú");
            Do("pick Seleccione el distrito Escazú");
            Do("type Ingrese el correo electrónico sur@empresa.test");
            Said(Do("tap Guardar"), "Debe seleccionar el barrio.");
            Do("pick Seleccione el barrio Centro");
            Do("type Ingrese la dirección exacta 200 m sur");
            Do("type Cantidad de decimales 2");
            Said(Do("tap Guardar"), "La empresa se creó correctamente.");
            // Going to another screen and back reloads the company list, where the new company is
            // the second row.
            Open("Facturas");
            Assert.Contains("2. Sucursal Sur S.A. | 3101444555 | [go.png]", Open("Empresas"));
            // The neighbourhood picked is stored on the company as barrio_id 1020101.
            Assert.Equal(1020101, (long)Store.Find("Company", "identificacion", "3101444555")["barrio_id"]);
        }

        [Fact]
        public void SwitchingCompanyShowsItsListsAndBack()
        {
            long cia = NewAccount();
            Product(cia, "MIO-1");
            var cuenta = Store.Find("Company", "Cia_id", cia)["cta_id"];
            // The second company is added straight to the store under the same account id, so it
            // shows in this account's company list without going through the screens.
            Store.Add("Company", new JObject { ["cta_id"] = cuenta, ["nombre"] = "Otra S.A.", ["identificacion"] = "3101666777", ["moneda_id"] = "CRC" }, "Cia_id");
            Assert.Contains("ltvProducts: 1 rows", Open("Productos"));
            Open("Empresas");
            Do("tap ltvCompanies 2 go.png");
            // After switching to row 2, the product list holds only that company's products, which
            // is none.
            Assert.Contains("ltvProducts: 0 rows", Open("Productos"));
            // Row 1 stays the account's own company, named "Cuenta" plus part of the email, and
            // switching back shows its product again.
            Assert.Contains("1. Cuenta", Open("Empresas"));
            Do("tap ltvCompanies 1 go.png");
            Assert.Contains("MIO-1", Open("Productos"));
        }

        [Fact]
        public void CompanyDataAndFormatsSavedFromItsTabs()
        {
            long cia = NewAccount();
            Tab("Datos generales");
            Do("type Ingrese el nombre comercial Marca Nueva");
            // Saving the general data without an address is refused before anything is written.
            Said(Do("tap Guardar cambios"), "Debe ingresar la dirección.");
            Do("type Ingrese la dirección exacta Avenida 2");
            Said(Do("tap Guardar cambios"), "La empresa se actualizó correctamente.");
            Assert.Equal("Marca Nueva", (string)Store.Find("Company", "Cia_id", cia)["nombreComercial"]);
            Do("tap Formato");
            Do("pick Seleccione la plantilla de factura Personalizado");
            // The custom invoice name typed first is refused with the message below; the save only
            // succeeds once "MiFactura" and the note text are entered.
            Do("type Factura_" + cia);
            Said(Do("tap Guardar"), "Debe ingresar el nombre del formato personalizado de factura.");
            Do("type \"\" MiFactura");
            Do("type Texto que se mostrará en los documentos Gracias por su compra");
            Said(Do("tap Guardar"), "Los formatos se guardaron correctamente.");
            // Both the template name and the note are stored on the company's Configuration row.
            var conf = Store.Find("Configuration", "Cia_id", cia);
            Assert.Equal("MiFactura", (string)conf["plantillaFactura"]);
            Assert.Equal("Gracias por su compra", (string)conf["Notaplantilla"]);
        }

        [Fact]
        public void ActivityAddedMadePrincipalAndDeleted()
        {
            long cia = NewAccount();
            Tab("Actividades económicas");
            // Editing with no activity code entered is refused with the message below.
            Said(Do("tap Editar"), "Debe ingresar el código de actividad.");
            // Each search adds the first matching activity, so the company ends up with two
            // activities.
            foreach (string search in new[] { "restaur", "arquitec" })
            {
                Do("tap add.png");
                Do("type Buscar " + search);
                Do("select ltvActivitiesAdd 1");
                Said(Do("tap Guardar actividad"), "La actividad económica se agregó correctamente.");
            }
            Do("type Ingrese el código de actividad 561001");
            // Saving code 561001 as the main activity gives that activity the description
            // "Actividad Principal".
            Said(Do("tap Editar"), "La actividad económica se actualizó correctamente.");
            // Returns this company's activity with the given code, or null when there is none.
            JObject Activity(string code) => Store.All("CodeActivity").FirstOrDefault(a => Store.Same(a["Cia_id"], cia) && Store.Same(a["codigo"], code));
            Assert.Equal("Actividad Principal", (string)Activity("561001")["descripcion"]);
            // Deleting row 2 needs a confirmation with Sí and then a closing Aceptar; afterwards
            // the activity 711001 is gone and one row remains.
            Do("tap ltvActivities 2 delete.png");
            Do("answer Sí");
            var screen = Do("answer Aceptar");
            Assert.Null(Activity("711001"));
            Assert.Contains("ltvActivities: 1 rows", screen);
        }
    }
}
