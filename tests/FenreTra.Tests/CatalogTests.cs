// Part of the tests: customers, products and price lists, driven through the app's pages.
using FenreTraApi;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenreTra.Tests
{
    /// <summary>
    /// The store behind ServerFixture is shared by every test of the collection, so the tests below
    /// that change seeded rows change them back before they end, e.g. an edit followed by a second
    /// edit, or a deactivation followed by a reactivation.
    /// </summary>
    [Collection("server")]
    public class CatalogTests : AppTest
    {
        public CatalogTests(ServerFixture server) : base(server)
        {
        }

        /// <summary>Signs in and opens a page of the menu.</summary>
        string Open(string item)
        {
            // Every call boots a fresh app on a new data folder and signs in again, so each test
            // starts from the first page after sign-in; the menu item is then chosen by its text
            // in navigationDrawerList.
            SignIn();
            Do("menu");
            return Do("select navigationDrawerList " + item);
        }

        /// <summary>Runs a command that ends in an alert, checks its text and closes it with the given button.</summary>
        string Alert(string command, string text, string button = "Aceptar")
        {
            // Do returns the whole screen with the alert on it, so the text is only required to
            // appear somewhere. The returned value is the screen after the alert closes, which
            // callers check for the refreshed list.
            Assert.Contains(text, Do(command));
            return Do("answer " + button);
        }

        /// <summary>
        /// Reads a row straight from the server's store rather than through the app, so it shows
        /// what was really saved; the refused-save tests expect null here when no row matches.
        /// </summary>
        static JObject Record(string collection, string field, object value) => Store.Find(collection, field, value);

        // A new customer with id type, id (its name looked up), phone, e-mail, price category and exoneration percent.
        [Fact]
        public void CustomerIsCreatedAndListed()
        {
            Open("Clientes");
            Do("tap add.png");
            Do("pick \"Seleccione el tipo de identificación\" Cédula Física");
            Do("type \"Ingrese el número de identificación\" 114560789");
            // The search icon looks the name up from the identification number, so the name is
            // never typed in this test.
            Assert.Contains("Carlos Jiménez Solano", Do("tap search.png"));
            Do("type \"Ingrese el número de teléfono\" 88881111");
            Do("type \"Ingrese el correo electrónico\" carlos@correo.test");
            Do("tap categoryPriceSearch");
            Assert.Contains("Mayoristas", Do("select ltvCategoryPrice Mayoristas"));
            // Picks exoneration by percent; its document number, institution and percent are typed
            // next.
            Do("check Porcentaje");
            Do("type \"Ingrese el número de documento\" AL-00012345-24");
            Do("type \"Ingrese el nombre de la institución\" Ministerio de Hacienda");
            Do("type \"Ingrese el porcentaje\" 13");
            Assert.Contains("Carlos Jiménez Solano", Alert("tap Guardar", "El cliente se creó correctamente."));
            var customer = Record("Cliente", "identificacion", "114560789");
            Assert.Equal("carlos@correo.test", (string)customer["email"]);
            // Mayoristas, chosen above, must end up as precio_id 1 on the customer.
            Assert.Equal(1L, (long)customer["precio_id"]);
            // The percent typed as 13 is stored as the string "13.0", so any change in how the app
            // writes the number fails this line.
            Assert.Equal("13.0", (string)customer["exoneracion_porcentaje_compra"]);
        }

        // An empty name or a malformed e-mail stops the save.
        [Fact]
        public void CustomerWithoutNameOrWithBadEmailIsNotSaved()
        {
            Open("Clientes");
            Do("tap add.png");
            Do("type \"Ingrese el número de identificación\" 109990888");
            Do("type \"Ingrese el correo electrónico\" ana@correo.test");
            // Identification and e-mail are filled but no name is, so this first save must stop on
            // the missing name.
            Alert("tap Guardar", "Debe ingresar el nombre.");
            Do("type \"Ingrese el nombre\" Ana Vargas");
            // Retyping replaces the valid address, so the second save can only fail on the
            // e-mail's form.
            Do("type \"Ingrese el correo electrónico\" ana@correo");
            Alert("tap Guardar", "Debe ingresar un correo electrónico válido.");
            Assert.Null(Record("Cliente", "identificacion", "109990888"));
        }

        // The microphone fills the name with the words spoken; a cancelled prompt leaves the name as it was.
        [Fact]
        public void CustomerNameIsSpoken()
        {
            Open("Clientes");
            Do("tap add.png");
            // The record icon opens a prompt, and the next answer stands for the words spoken.
            Assert.Contains("Hable ahora", Do("tap record.png"));
            Assert.Contains("entry [Ingrese el nombre]: Juan Pérez Soto", Do("answer Juan Pérez Soto"));
            Do("tap record.png");
            // The second prompt is cancelled, and the entry must still hold the first spoken name.
            Assert.Contains("entry [Ingrese el nombre]: Juan Pérez Soto", Do("answer Cancelar"));
            Do("pick \"Seleccione el tipo de identificación\" Cédula Física");
            Do("type \"Ingrese el número de identificación\" 109870111");
            Do("type \"Ingrese el correo electrónico\" juan@correo.test");
            Alert("tap Guardar", "El cliente se creó correctamente.");
            Assert.Equal("Juan Pérez Soto", (string)Record("Cliente", "identificacion", "109870111")["nombre"]);
        }

        // Editing a customer changes its e-mail.
        [Fact]
        public void CustomerEmailIsEdited()
        {
            Open("Clientes");
            Do("select ltvCustomers Comercial La Sabana");
            Do("type \"Ingrese el correo electrónico\" pagos@lasabana.test");
            Alert("tap \"Guardar cambios\"", "El cliente se actualizó correctamente.");
            Assert.Equal("pagos@lasabana.test", (string)Record("Cliente", "Cliente_id", 1)["email"]);
            // The second edit writes another address to the same store row; only the first edit's
            // value is asserted.
            Do("select ltvCustomers Comercial La Sabana");
            Do("type \"Ingrese el correo electrónico\" compras@lasabana.test");
            Alert("tap \"Guardar cambios\"", "El cliente se actualizó correctamente.");
        }

        // Swiping left inactivates a customer that documents name, swiping right activates it again.
        [Fact]
        public void CustomerIsDeactivatedAndReactivated()
        {
            Open("Clientes");
            // The row is matched by the text María; the left swipe asks for a confirmation,
            // answered with Sí on the next line.
            Do("swipe ltvCustomers María left");
            Assert.Contains("Inactivo", Alert("answer Sí", "El cliente se desactivó correctamente."));
            Assert.False((bool)Record("Cliente", "Cliente_id", 2)["estado"]);
            // Reactivating restores estado to true, which WrongWaySwipeChangesNothing relies on
            // when it expects María to be active.
            Do("swipe ltvCustomers María right");
            Alert("answer Sí", "El cliente se activó correctamente.");
            Assert.True((bool)Record("Cliente", "Cliente_id", 2)["estado"]);
        }

        // The contacts popup adds an e-mail and deletes it.
        [Fact]
        public void ContactIsAddedAndDeleted()
        {
            Open("Clientes");
            // The contacts icon on María's row opens a popup that already lists her stored
            // address.
            Assert.Contains("maria.rodriguez@correo.test", Do("tap ltvCustomers María contactos.png"));
            Do("type \"Ingrese el correo electrónico\" compras@maria.test");
            Assert.Contains("compras@maria.test", Alert("tap add.png", "El contacto se guardó correctamente."));
            // Customer 2 now has two contacts: the one listed before and the new one.
            Assert.Equal(2, Store.All("Contactos").Count(k => Store.Same(k["Cliente_id"], 2)));
            // The delete icon is tapped on the contact row matched by compras@maria, then
            // confirmed.
            Do("tap ltvContacts compras@maria delete.png");
            Assert.DoesNotContain("compras@maria.test", Alert("answer Sí", "El contacto se guardó correctamente."));
            // Back to a single contact, as the test found it.
            Assert.Single(Store.All("Contactos").Where(k => Store.Same(k["Cliente_id"], 2)));
        }

        // The search narrows the list, also when a customer has no code.
        [Fact]
        public void CustomerSearchNarrowsTheList()
        {
            // The added customer has a null codigo, so the search has to run over a row without a
            // code. The row returned by Store.Add carries the id used to remove it.
            var other = Store.Add("Cliente", new JObject { ["Cia_id"] = 1, ["Cliente_id"] = 0, ["nombre"] = "Rosa Mora", ["codigo"] = (string)null, ["estado"] = true }, "Cliente_id");
            var screen = Open("Clientes");
            Assert.Contains("María", screen);
            screen = Do("type search sabana");
            // The row is removed before the asserts, so a failing assert still leaves the store
            // without it.
            Store.Remove("Cliente", "Cliente_id", other["Cliente_id"]);
            Assert.Contains("Comercial La Sabana", screen);
            Assert.DoesNotContain("María", screen);
        }

        // A new product with its CABYS code and activity picked from the lookups.
        [Fact]
        public void ProductIsCreatedAndListed()
        {
            Open("Productos");
            Do("tap add.png");
            Do("type \"Ingrese el código\" TE-001");
            Do("type \"Ingrese el nombre\" Té verde 100 g");
            Do("pick \"Seleccione la unidad de medida\" Unid - Unidad");
            Do("type \"Ingrese el precio\" 2500");
            Do("tap \"Buscar código CABYS\"");
            // The text goes into the field shown as Buscar on the CABYS lookup.
            Do("type Buscar café");
            Do("tap search.png");
            // Selecting Café fills its CABYS code, which is checked again below as segundo_codigo.
            Assert.Contains("2391000000000", Do("select ltvCodeCabys Café"));
            Do("tap \"Buscar actividad económica\"");
            Assert.Contains("472101", Do("select ltvCodeActivity Venta al por menor"));
            Assert.Contains("Té verde 100 g", Alert("tap Guardar", "El producto se creó correctamente."));
            var product = Record("Producto", "codigo", "TE-001");
            Assert.Equal(2500m, (decimal)product["precio"]);
            Assert.Equal("2391000000000", (string)product["segundo_codigo"]);
            Assert.Equal("472101", (string)product["codigoActividad"]);
            // "Unid - Unidad" must be stored as unidad_id 1.
            Assert.Equal(1, (int)product["unidad_id"]);
        }

        // Without a CABYS code nothing is saved.
        [Fact]
        public void ProductWithoutCabysIsNotSaved()
        {
            Open("Productos");
            Do("tap add.png");
            // The save checks one field at a time: code, price sign, unit, then CABYS. Each alert
            // below appears only once the fields checked before it have been fixed.
            Alert("tap Guardar", "Debe ingresar el código.");
            Do("type \"Ingrese el código\" TE-002");
            Do("type \"Ingrese el nombre\" Té negro");
            Do("type \"Ingrese el precio\" -5");
            Alert("tap Guardar", "El precio no puede ser negativo.");
            Do("type \"Ingrese el precio\" 1500");
            Alert("tap Guardar", "Debe seleccionar la unidad de medida.");
            Do("pick \"Seleccione la unidad de medida\" Unid - Unidad");
            Alert("tap Guardar", "Debe ingresar un código CABYS válido.");
            // None of the four refused saves may leave a row.
            Assert.Null(Record("Producto", "codigo", "TE-002"));
        }

        // Editing a product changes its price.
        [Fact]
        public void ProductPriceIsEdited()
        {
            Open("Productos");
            Do("select ltvProducts Agua mineral");
            Do("type \"Ingrese el precio\" 850");
            // A price of 850 is shown on the list as "850,00".
            Assert.Contains("850,00", Alert("tap \"Guardar cambios\"", "El producto se actualizó correctamente."));
            Assert.Equal(850m, (decimal)Record("Producto", "producto_id", 2)["precio"]);
            Do("select ltvProducts Agua mineral");
            // Sets a second price on the same shared row; only the first edit's stored value is
            // asserted.
            Do("type \"Ingrese el precio\" 800");
            Alert("tap \"Guardar cambios\"", "El producto se actualizó correctamente.");
        }

        // A product named by a price list is inactivated by a left swipe and activated by a right one.
        [Fact]
        public void ProductIsDeactivatedAndReactivated()
        {
            Open("Productos");
            Do("swipe ltvProducts Café left");
            Assert.Contains("Inactivo", Alert("answer Sí", "El producto se desactivó correctamente."));
            // Café is producto_id 1 in the store.
            Assert.False((bool)Record("Producto", "producto_id", 1)["estado"]);
            // Reactivating leaves Café active, as WrongWaySwipeChangesNothing expects.
            Do("swipe ltvProducts Café right");
            Alert("answer Sí", "El producto se activó correctamente.");
            Assert.True((bool)Record("Producto", "producto_id", 1)["estado"]);
        }

        // A swipe the wrong way changes nothing and says which way to swipe.
        [Fact]
        public void WrongWaySwipeChangesNothing()
        {
            Open("Clientes");
            // María starts active, so a right swipe only shows this hint, with no confirmation;
            // Alert closes it with Aceptar.
            Alert("swipe ltvCustomers María right", "El cliente ya está activo. Deslice hacia la izquierda para desactivarlo.");
            Assert.True((bool)Record("Cliente", "Cliente_id", 2)["estado"]);
            Do("menu");
            // The test reaches Productos through the drawer without signing in again.
            Do("select navigationDrawerList Productos");
            Alert("swipe ltvProducts Café right", "El producto ya está activo. Deslice hacia la izquierda para desactivarlo.");
            Assert.True((bool)Record("Producto", "producto_id", 1)["estado"]);
        }

        // The taxes page adds a tax, refuses it twice, and deletes it.
        [Fact]
        public void ProductTaxIsAddedAndDeleted()
        {
            Open("Productos");
            // The taxes icon on the row matched by arquitectura opens the taxes of producto_id 4,
            // which start with IVA 13%.
            Assert.Contains("IVA 13%", Do("tap ltvProducts arquitectura impuestos.png"));
            Do("pick \"Seleccione el impuesto\" IVA 4%");
            Assert.Contains("IVA 4%", Alert("tap add.png", "Los impuestos del producto se actualizaron correctamente."));
            // impuestos holds tax ids as strings: the "2" it had before, then "3" for the added
            // IVA 4%.
            Assert.Equal(new[] { "2", "3" }, ((JArray)Record("Producto", "producto_id", 4)["impuestos"]).Select(t => (string)t));
            // Adding the same tax a second time is refused.
            Alert("tap add.png", "Este impuesto ya está agregado al producto.");
            Do("tap ltvTaxes 2 delete.png");
            Alert("answer Sí", "Los impuestos del producto se actualizaron correctamente.");
            // After the delete only "2" remains, so the tax removed was the one added.
            Assert.Equal(new[] { "2" }, ((JArray)Record("Producto", "producto_id", 4)["impuestos"]).Select(t => (string)t));
        }

        // A CABYS category narrows the lookup.
        [Fact]
        public void CabysCategoryNarrowsTheLookup()
        {
            Open("Productos");
            Do("tap add.png");
            Assert.Contains("Productos metálicos", Do("tap \"Buscar código CABYS\""));
            // The level-1 category is given as 2; the screen must then offer Bebidas.
            Assert.Contains("Bebidas", Do("pick codecabys1Picker 2"));
            var screen = Do("tap search.png");
            Assert.Contains("Agua mineral embotellada", screen);
            // Only rows under the chosen category come back.
            Assert.DoesNotContain("Computadoras portátiles", screen);
            // Back to every level-1 category, the level-2 choice no longer narrows the lookup.
            Do("pick codecabys2Picker Bebidas");
            Do("pick codecabys1Picker Todos");
            Assert.Contains("Computadoras portátiles", Do("tap search.png"));
        }

        // The search narrows the list.
        [Fact]
        public void ProductSearchNarrowsTheList()
        {
            Assert.Contains("Café", Open("Productos"));
            var screen = Do("type search agua");
            Assert.Contains("Agua mineral", screen);
            Assert.DoesNotContain("Café", screen);
        }

        // A price list is added (not without a name), renamed, and found by the search.
        [Fact]
        public void PriceListIsAddedRenamedAndSearched()
        {
            Open("Precios");
            Do("tap add.png");
            // A price list without a name is refused before anything is saved.
            Alert("tap Guardar", "Debe ingresar el nombre.");
            Do("type \"Ingrese el nombre\" Detallistas");
            Assert.Contains("Detallistas", Alert("tap Guardar", "El precio se guardó correctamente."));
            Do("select ltvPrices Detallistas");
            Do("type \"Ingrese el nombre\" Minoristas");
            // Renaming keeps the row and saves the new name; no second row appears.
            Assert.Contains("Minoristas", Alert("tap Guardar", "El precio se actualizó correctamente."));
            Assert.NotNull(Record("Precio", "nombre", "Minoristas"));
            // "mino" must find "Minoristas", so the search ignores case, and it must hide
            // Mayoristas.
            var screen = Do("type search mino");
            Assert.Contains("Minoristas", screen);
            Assert.DoesNotContain("Mayoristas", screen);
        }

        // The customer, product and price lists show all their rows again after a search in a lookup they opened.
        [Fact]
        public void ListsComeBackUnfilteredAfterALookupSearch()
        {
            Open("Clientes");
            Do("tap add.png");
            Do("tap categoryPriceSearch");
            // Searching "may" narrows the price-list lookup; going back must show the whole
            // customer list again, María included.
            Do("type search may");
            Do("select ltvCategoryPrice Mayoristas");
            Assert.Contains("María", Do("back"));
            Do("menu");
            Do("select navigationDrawerList Productos");
            Do("tap add.png");
            Do("tap \"Buscar actividad económica\"");
            Do("type search venta");
            // The activity search narrows the lookup; after going back, the product list must show
            // Agua mineral again.
            Do("select ltvCodeActivity Venta al por menor");
            Assert.Contains("Agua mineral", Do("back"));
            Do("menu");
            Do("select navigationDrawerList Precios");
            Do("tap ltvPrices Mayoristas productos.png");
            // "zzz" narrows the list to nothing; going back must show every price list again.
            Do("type search zzz");
            Assert.Contains("Mayoristas", Do("back"));
        }

        // A price list is deleted after the confirmation.
        [Fact]
        public void PriceListIsDeleted()
        {
            // The list is added for this test alone and is removed by the swipe below.
            Store.Add("Precio", new JObject { ["Cia_id"] = 1, ["precio_id"] = 0, ["nombre"] = "Temporada", ["moneda_id"] = "CRC" }, "precio_id");
            Open("Precios");
            Do("swipe ltvPrices Temporada left");
            Assert.DoesNotContain("Temporada", Alert("answer Sí", "La lista de precios se eliminó correctamente."));
            Assert.Null(Record("Precio", "nombre", "Temporada"));
        }

        // A product is added to a list with its price (checked), refused twice, its price changed, and removed.
        [Fact]
        public void ProductPriceIsAddedChangedAndRemoved()
        {
            // A fresh list is used so its ProductoPrecio rows can be counted alone; the row
            // returned by Store.Add carries the precio_id that the checks below filter by.
            var list = Store.Add("Precio", new JObject { ["Cia_id"] = 1, ["precio_id"] = 0, ["nombre"] = "Eventos", ["moneda_id"] = "CRC" }, "precio_id");
            Open("Precios");
            Do("tap ltvPrices Eventos productos.png");
            Do("tap \"Agregar producto\"");
            Do("select ltvProducts Consultoría");
            // Typing with no text leaves the price empty, so the save must say it is missing.
            Do("type \"Ingrese el precio\"");
            Alert("tap Guardar", "Debe ingresar el precio.");
            Do("type \"Ingrese el precio\" -1");
            Alert("tap Guardar", "El precio no puede ser negativo.");
            Do("type \"Ingrese el precio\" 20000");
            Assert.Contains("Consultoría", Alert("tap Guardar", "El precio se guardó correctamente."));
            Do("tap \"Agregar producto\"");
            // The refusal comes as soon as the product is chosen, before any price is asked for;
            // back then leaves the product picker.
            Alert("select ltvProducts Consultoría", "El producto ya está en esta lista de precios.");
            Do("back");
            Do("select ltvProductsPrice Consultoría");
            Do("type \"Ingrese el precio\" 22000");
            Alert("tap Guardar", "El precio se actualizó correctamente.");
            // Single fails unless the list has exactly one product price, so the edit changed the
            // row rather than adding one.
            var price = Store.All("ProductoPrecio").Single(x => Store.Same(x["precio_id"], list["precio_id"]));
            Assert.Equal(22000m, (decimal)price["precio"]);
            Do("swipe ltvProductsPrice Consultoría left");
            Assert.DoesNotContain("Consultoría", Alert("answer Sí", "El producto se quitó de la lista de precios."));
            // Removing the product leaves the list with no ProductoPrecio rows.
            Assert.Empty(Store.All("ProductoPrecio").Where(x => Store.Same(x["precio_id"], list["precio_id"])));
        }
    }
}
