// Part of the tests: tickets and proformas, driven through the app's pages.
using FenreTraApi;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenreTra.Tests
{
    [Collection("server")]
    public class DocsTests : AppTest, IDisposable
    {
        static readonly (string name, string id)[] Lists = { ("Tiquete", "FacturaId"), ("Factura", "FacturaId"), ("Proforma", "proformaEncabezado_id") };
        readonly List<JObject> seen = Lists.SelectMany(l => Store.All(l.name)).ToList();

        public DocsTests(ServerFixture server) : base(server)
        {
        }

        // What a test added goes again, so that other tests find the seeded documents on the lists' first pages.
        void IDisposable.Dispose()
        {
            foreach (var (name, id) in Lists)
            {
                foreach (var added in Store.All(name).Except(seen))
                {
                    Store.Remove(name, id, (long)added[id]);
                }
            }
            Dispose();
        }

        string Open(string item)
        {
            SignIn();
            Do("menu");
            return Do("select navigationDrawerList " + item);
        }

        // Customer Comercial La Sabana and two lines on the open editor: 2 x water (IVA 13%), 1 x coffee (IVA 1%).
        void Fill()
        {
            Do("tap Agregar cliente");
            Do("select ltvCustomers Comercial La Sabana");
            foreach (var (search, quantity) in new[] { ("Agua mineral", "2"), ("Café sin tostar", "1") })
            {
                Do("tap Agregar producto");
                Do("type Buscar " + search);
                Do("select ltvProduct " + search);
                Do("type Cantidad " + quantity);
                Do("tap Agregar producto");
            }
        }

        // A copy of a seeded record under a customer name of its own, registered now (first in its list).
        static JObject Copy(string collection, string idField, long id, string name)
        {
            var copy = (JObject)Store.Find(collection, idField, id).DeepClone();
            copy[idField] = Store.All(collection).Concat(Store.All("Factura")).Max(r => (long?)r[idField] ?? 0) + 1;
            copy[collection == "Tiquete" ? "ClienteNombre" : "clienteNombre"] = name;
            copy["FechaRegistro"] = DateTime.Now;
            return Store.Add(collection, copy);
        }

        static void Ticket(string name, int estado) => Docs.SetState(Copy("Tiquete", "FacturaId", 5, name), estado);

        // A quote not invoiced yet (the seeded one: 10 x water, a 10% service charge).
        static void Quote(string name) => Copy("Proforma", "proformaEncabezado_id", 1, name);

        static JObject Last(string collection, string field, string value) => Store.All(collection).Last(r => (string)r[field] == value);

        // A ticket with two lines, issued (04, sent to Hacienda) and listed with its total.
        [Fact]
        public void TicketWithTwoLinesIsIssuedAndListed()
        {
            Open("Tiquetes");
            Do("tap add.png");
            Fill();
            Assert.Contains("label: 6228,00", Do("show"));
            Assert.Contains("El tiquete se creó correctamente.", Do("tap Registrar"));
            Do("answer Aceptar");
            Assert.Contains("TIQUETE ELECTRONICO", Do("answer Aceptar"));
            Do("back");
            Assert.Contains("Comercial La Sabana S.A. | ", Do("back"));
            Assert.Contains("| CRC 6,228.00 | Hacienda", App.Screen());
            var ticket = Last("Tiquete", "ClienteNombre", "Comercial La Sabana S.A.");
            Assert.Equal("04", ((string)ticket["Consecutivo"]).Substring(8, 2));
            Assert.Equal(2, ((JArray)ticket["doc_facturaDetalle"]).Count);
        }

        // A ticket needs a customer and at least one line.
        [Fact]
        public void TicketWithoutCustomerOrLinesIsNotIssued()
        {
            Open("Tiquetes");
            Do("tap add.png");
            Assert.Contains("Debe seleccionar un cliente.", Do("tap Registrar"));
            Do("answer Aceptar");
            Do("tap Agregar cliente");
            Do("select ltvCustomers Comercial La Sabana");
            Assert.Contains("Debe agregar al menos una línea de detalle.", Do("tap Registrar"));
        }

        // Search by customer, clearing the search, the advanced filter by state.
        [Fact]
        public void TicketsAreSearchedAndFiltered()
        {
            Ticket("Yuca Aceptada", 5);
            Ticket("Yuca Rechazada", 6);
            Open("Tiquetes");
            var screen = Do("type searchBar yuca");
            Assert.Contains("ltvTickets: 2 rows", screen);
            Assert.Contains("Yuca Rechazada", screen);
            Assert.DoesNotContain("ltvTickets: 2 rows", Do("type searchBar"));
            Do("tap Búsqueda avanzada");
            Do("pick Estado Rechazado");
            screen = Do("tap search.png");
            Assert.Contains("Yuca Rechazada", screen);
            Assert.DoesNotContain("Yuca Aceptada", screen);
        }

        // A state filter that matches no ticket empties the list.
        [Fact]
        public void TicketFilterWithNoMatchEmptiesTheList()
        {
            Open("Tiquetes");
            Do("tap Búsqueda avanzada");
            Do("pick Estado Rechazado");
            Assert.Contains("ltvTickets: 0 rows", Do("tap search.png"));
        }

        // Clearing the search before any search shows again the first page the list loaded.
        [Fact]
        public void ClearedSearchPagesTheLoadedTickets()
        {
            var rows = Open("Tiquetes").Split("ltvTickets:")[1];
            Assert.DoesNotContain("0 rows", rows);
            Assert.Contains(rows, Do("type searchBar"));
        }

        // Tapping a pending ticket runs it; Hacienda's answer shows in the list. Holding it opens nothing.
        [Fact]
        public void PendingTicketIsRetried()
        {
            Ticket("Zeta Pendiente", 2);
            Open("Tiquetes");
            Assert.StartsWith("== Tiquetes ==", Do("hold ltvTickets Zeta Pendiente"));
            Assert.Contains("Estado del Documento:: Enviando", Do("select ltvTickets Zeta Pendiente"));
            Assert.Contains("| Aceptado", Do("answer Ejecutar Pendiente").Split('\n').Single(l => l.Contains("Zeta Pendiente")));
        }

        // Holding an issued ticket opens its detail popup; Clone opens the ticket form filled from it.
        [Fact]
        public void IssuedTicketOpensItsDetail()
        {
            Ticket("Zeta Detalle", 5);
            Open("Tiquetes");
            var popup = Do("hold ltvTickets Zeta Detalle");
            foreach (var action in new[] { "Clonar", "Convertir", "Descargar PDF", "Descargar XML de respuesta de Hacienda", "Reenviar documento" })
            {
                Assert.Contains(action, popup);
            }
            var form = Do("tap clone.png");
            Assert.StartsWith("== Crear tiquete ==", form);
            Assert.Contains("1 rows\n  1. 2 | Agua mineral 600 ml", form);
        }

        // A proforma with two lines is saved and listed.
        [Fact]
        public void ProformaWithTwoLinesIsSavedAndListed()
        {
            Open("Proforma");
            Do("tap add.png");
            Fill();
            Assert.Contains("La proforma se creó correctamente.", Do("tap Crear proforma"));
            Assert.Contains("Comercial La Sabana S.A. | ", Do("answer Aceptar"));
            var quote = Last("Proforma", "clienteNombre", "Comercial La Sabana S.A.");
            Assert.Equal(6228m, (decimal)quote["Total"]);
            Assert.Equal(2, ((JArray)quote["doc_proformaDetalle"]).Count);
            Assert.Contains("| CRC 6,228.00 | Pendiente", App.Screen());
        }

        // A proforma needs at least one line.
        [Fact]
        public void ProformaWithoutLinesIsNotSaved()
        {
            Open("Proforma");
            Do("tap add.png");
            Do("tap Agregar cliente");
            Do("select ltvCustomers Comercial La Sabana");
            Assert.Contains("Debe agregar al menos una línea de detalle.", Do("tap Crear proforma"));
        }

        // Search by customer, clearing it, the advanced filter by dates.
        [Fact]
        public void ProformasAreSearchedAndFiltered()
        {
            Quote("Kiwi Cotización");
            Open("Proforma");
            Assert.Contains("lstProformas: 1 rows", Do("type searchBar kiwi"));
            Assert.Contains("Kiwi Cotización", Do("type searchBar"));
            Assert.DoesNotContain("lstProformas: 1 rows", App.Screen());
            Do("tap Búsqueda avanzada");
            Do("date date " + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
            Assert.Contains("lstProformas: 0 rows", Do("tap search.png"));
        }

        // The menu's download saves the PDF and opens it.
        [Fact]
        public void ProformaPdfDownloadsAndOpens()
        {
            Quote("Zeta PDF");
            Open("Proforma");
            Do("hold lstProformas Zeta PDF");
            Assert.Contains("El documento PDF se descargó correctamente.", Do("tap imgDownload"));
            var viewer = Do("answer Aceptar");
            Assert.Contains("PROFORMA", viewer);
            Assert.Contains("Zeta PDF", viewer);
            Assert.NotEmpty(Directory.GetFiles(Environment.GetEnvironmentVariable("FENRETRA_DATA"), "*.pdf", SearchOption.AllDirectories));
        }

        // A quote in dollars: its PDF shows the prices, subtotal and tax at the quote's exchange rate, as its total.
        [Fact]
        public void ProformaInDollarsPdfShowsDollars()
        {
            Open("Proforma");
            Do("tap add.png");
            Do("pick coinPicker Dólar estadounidense");
            Do("tap Obtener tipo de cambio");
            Fill();
            Do("tap Crear proforma");
            Do("answer Aceptar");
            Do("hold lstProformas 1");
            Do("tap imgDownload");
            var pdf = Do("answer Aceptar");
            // 2 x 1.37 water, 8.98 coffee, their tax, and the total the app sent.
            Assert.Contains("1.37                         USD 2.74", pdf);
            Assert.Contains("Subtotal                       USD 11.72", pdf);
            Assert.Contains("Impuesto                        USD 0.45", pdf);
            Assert.Contains("TOTAL                          USD 12.17", pdf);
        }

        // Edit opens the proforma's lines; a changed quantity is saved over it, charges recalculated.
        [Fact]
        public void ProformaEditChangesALine()
        {
            Quote("Zeta Edición");
            Open("Proforma");
            Do("hold lstProformas Zeta Edición");
            Assert.Contains("10 | Agua mineral 600 ml", Do("tap imgEdit"));
            Do("select lvtProducts 1");
            Do("type Cantidad 5");
            Do("tap Editar producto");
            Assert.Contains("La proforma se actualizó correctamente.", Do("tap Editar proforma"));
            Assert.Contains("Zeta Edición | ", Do("answer Aceptar"));
            Assert.Contains("| CRC 4,920.00 | Pendiente", App.Screen());
            var quote = Last("Proforma", "clienteNombre", "Zeta Edición");
            Assert.Equal(5m, (decimal)quote["doc_proformaDetalle"][0]["cantidad"]);
        }

        // Invoice it fills the invoice form; once issued the proforma is invoiced and Edit is gone.
        [Fact]
        public void ProformaIsInvoiced()
        {
            Quote("Zeta Factura");
            Open("Proforma");
            Do("hold lstProformas Zeta Factura");
            Assert.Contains("1 rows\n  1. 10 | Agua mineral 600 ml", Do("tap imgInvoice"));
            Assert.Contains("La factura se creó correctamente.", Do("tap Crear factura"));
            Do("answer Aceptar");
            Do("answer Aceptar");
            Do("back");
            Assert.Contains("| Facturada", Do("back").Split('\n').Single(l => l.Contains("Zeta Factura")));
            var menu = Do("hold lstProformas Zeta Factura");
            Assert.Contains("ya fue previamente facturada", menu);
            Assert.DoesNotContain("Editar proforma", menu);
            Assert.Equal(9840m, (decimal)Last("Factura", "ClienteNombre", "Zeta Factura")["Total"]);
        }

        // Ticket it does the same with a ticket.
        [Fact]
        public void ProformaBecomesTicket()
        {
            Quote("Zeta Tiquete");
            Open("Proforma");
            Do("hold lstProformas Zeta Tiquete");
            Assert.StartsWith("== Crear tiquete ==", Do("tap imgTicket"));
            Assert.Contains("El tiquete se creó correctamente.", Do("tap Registrar"));
            Do("answer Aceptar");
            Do("answer Aceptar");
            Do("back");
            Assert.Contains("| Facturada", Do("back").Split('\n').Single(l => l.Contains("Zeta Tiquete")));
            Assert.Equal(9840m, (decimal)Last("Tiquete", "ClienteNombre", "Zeta Tiquete")["Total"]);
        }

        // Resend sends the proforma to the customer's contacts.
        [Fact]
        public void ProformaIsResent()
        {
            Quote("Zeta Reenvío");
            Open("Proforma");
            Do("hold lstProformas Zeta Reenvío");
            Assert.Contains("facturacion@lasabana.test", Do("tap imgResend"));
            Do("tap Reenviar");
            var mail = Store.All("Correo").Last();
            Assert.Equal("PROFORMA", (string)mail["documento"]);
            Assert.Contains("facturacion@lasabana.test", (string)mail["para"]);
        }

        // Delete asks, then removes the proforma.
        [Fact]
        public void ProformaIsDeleted()
        {
            Quote("Zeta Borrar");
            Open("Proforma");
            Do("hold lstProformas Zeta Borrar");
            Assert.Contains("Desea eliminar esta proforma", Do("tap imgDelete"));
            Assert.Contains("Proforma eliminada", Do("answer Sí"));
            Assert.DoesNotContain("Zeta Borrar", Do("answer ok"));
            Assert.DoesNotContain(Store.All("Proforma"), p => (string)p["clienteNombre"] == "Zeta Borrar");
        }
    }
}
