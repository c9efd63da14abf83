// Part of the tests: credit and debit notes (list, search, filter, retry, detail, create, special) and receipts.
using FenreTraApi;
using Xunit;

namespace FenreTra.Tests
{
    [Collection("server")]
    public class NotesTests : AppTest
    {
        public NotesTests(ServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// Formats today plus an offset in the yyyy-MM-dd form that lists show and the date step
        /// takes; Day(-7) is a week ago and Day(0) is today.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        /// <summary>
        /// Each test starts here: it signs in, opens the drawer and picks the entry by its label or
        /// index, returning that page's text so the caller can assert on the first list.
        /// </summary>
        string Open(string menu)
        {
            SignIn();
            Do("menu");
            return Do("select navigationDrawerList " + menu);
        }

        // The search page of a note or receipt, with number typed and kind picked.
        string Find(string number, string kind = "Factura")
        {
            Do("tap add.png");
            Do("type Ingrese el número de factura " + number);
            // Find("") with "Otro tipo de documento" opens a new note with no referenced invoice,
            // as SpecialCreditNoteInDollars shows by its null facturaId.
            Do("pick picker " + kind);
            return Do("tap Buscar");
        }

        [Fact]
        public void CreditNoteForPartOfAnInvoice()
        {
            Open("Nota de crédito");
            // Searching invoice 1 loads its product lines into the form.
            Assert.Contains("Consultoría en TI (hora)", Find("1"));
            Do("select lvtProducts 2");
            Do("tap Eliminar producto");
            // Confirming the removal of row 2 updates the total, shown with a comma decimal:
            // 10100,00.
            Assert.Contains("label: 10100,00", Do("answer Sí"));
            Assert.Contains("La nota de crédito se creó correctamente.", Do("tap Crear documento"));
            var list = Do("answer Aceptar");
            // Last() takes the note just created as the newest Document, which holds because the
            // tests in the collection don't run in parallel.
            var note = Store.All("Document").Last();
            // One tuple assertion checks the type, the linked invoice and the reduced total
            // together.
            Assert.Equal(("NC", 1L, 10100m), ((string)note["Tipo"], (long)note["facturaId"], (decimal)note["Total"]));
            // The list writes amounts as 10,100.00, unlike the form's 10100,00. A new note starts
            // in the Hacienda state, and its second column is the invoice number, 1.
            Assert.Contains("| " + note["documentoId"] + " | 1 | " + Day(0) + " | CRC 10,100.00 | Hacienda", list);
            Do("select ltvDocuments | " + note["documentoId"] + " | 1 |");
            // Answering "Ejecutar Pendiente" on the selected row resends the note, and the
            // refreshed row must read Aceptado.
            Assert.Contains("| CRC 10,100.00 | Aceptado", Do("answer Ejecutar Pendiente"));
        }

        [Fact]
        public void DebitNoteStaysADebitNote()
        {
            Open("Nota de débito");
            Assert.StartsWith("== Nota de débito ==", Find("1"));
            Do("type editor Cargo por flete");
            Assert.Contains("La nota de débito se creó correctamente.", Do("tap Crear documento"));
            // No product is removed here, and the new row must show 66,600.00 in the Hacienda
            // state.
            Assert.Contains("CRC 66,600.00 | Hacienda", Do("answer Aceptar"));
            var note = Store.All("Document").Last();
            Assert.Equal(("ND", "Cargo por flete"), ((string)note["Tipo"], (string)note["Observacion"]));
        }

        [Fact]
        public void SpecialCreditNoteInDollars()
        {
            Open("Nota de crédito");
            Find("", "Otro tipo de documento");
            Do("tap Agregar cliente");
            Do("select ltvCustomers Sabana");
            // Switching the currency to dollars fills the exchange-rate entry, which the test
            // expects to read 512,10.
            Assert.Contains("entry [Tipo de cambio]: 512,10", Do("pick coinPicker Dólar estadounidense"));
            Do("tap Agregar producto");
            Do("select ltvProduct Agua");
            Do("type Cantidad 10");
            // The line reads quantity, product, unit price and line total, with 10 × 1,37 = 13,70.
            Assert.Contains("10 | Agua mineral 600 ml | 1,37 | 13,70", Do("tap Agregar producto"));
            Do("tap Crear documento");
            Do("answer Aceptar");
            var note = Store.All("Document").Last();
            // With no invoice searched, the note is stored with facturaTipo "99" and a null
            // facturaId.
            Assert.Equal(("USD", "99", null), ((string)note["Moneda_id"], (string)note["facturaTipo"], note["facturaId"]));
            Do("select ltvDocuments | " + note["documentoId"] + " | 0 |");
            // The second column reads 0 here, where a note on invoice 1 shows 1. The regex accepts
            // any date and amount, so it only checks that the dollar note reaches Aceptado.
            Assert.Matches(@"\| " + note["documentoId"] + @" \| 0 \| [-0-9]+ \| USD [0-9.]+ \| Aceptado", Do("answer Ejecutar Pendiente"));
        }

        // The credit-note list shows its notes again after a search in the customer lookup of a new note.
        [Fact]
        public void CreditNoteListComesBackUnfilteredAfterACustomerSearch()
        {
            Open("Nota de crédito");
            Find("", "Otro tipo de documento");
            Do("tap Agregar cliente");
            Do("type Buscar zzz");
            // The three Backs leave the customer lookup, the new-note form and the search page in
            // turn. The final screen must be the credit-note list, with the "zzz" lookup filter
            // not carried over.
            Do("back");
            Do("back");
            var screen = Do("back");
            Assert.StartsWith("== Notas de crédito ==", screen);
            Assert.DoesNotContain("ltvDocuments: 0 rows", screen);
        }

        [Fact]
        public void UnknownOrMissingNumberShowsItsMessage()
        {
            Open("Nota de crédito");
            // An empty number gets a prompt, and the alert must be dismissed before typing again.
            Assert.Contains("Debe ingresar el número de factura.", Find(""));
            Do("answer Aceptar");
            Do("type Ingrese el número de factura 999");
            Assert.Contains("label: No existe el documento 999", Do("tap Buscar"));
            Do("type Ingrese el número de factura 5");
            // Number 5 is a ticket, so it is found only once the picker is switched from Factura
            // to Tiquete.
            Do("pick picker Tiquete");
            Assert.Contains("Agua mineral 600 ml", Do("tap Buscar"));
        }

        [Theory]
        [InlineData("Nota de crédito", "ltvDocuments")]
        [InlineData("Nota de débito", "ltvDebitNote")]
        public void NoteListSearchClearFilterAndDetail(string menu, string list)
        {
            Assert.Contains("Comercial La Sabana S.A.", Open(menu));
            // "zzz" matches nothing. Lowercase "sabana" still finds the customer, so the search
            // ignores case, and an empty search brings the rows back.
            Assert.Contains(list + ": 0 rows", Do("type Buscar zzz"));
            Assert.Contains("Comercial La Sabana S.A.", Do("type Buscar sabana"));
            Assert.Contains("Comercial La Sabana S.A.", Do("type Buscar"));
            Do("tap Búsqueda avanzada");
            Do("date " + Day(0) + " " + Day(-7));
            Do("date " + Day(0) + " " + Day(-1));
            // A range that ends yesterday leaves out the notes dated today, so the list is empty.
            // The next search, whose range reaches today, finds them again.
            Assert.Contains(list + ": 0 rows", Do("tap search.png"));
            Do("tap Búsqueda avanzada");
            Do("date " + Day(0) + " " + Day(-7));
            Assert.Contains("Comercial La Sabana S.A.", Do("tap search.png"));
            // A long press on row 1 opens the detail page, which offers the PDF download.
            var screen = Do("hold " + list + " 1");
            Assert.Contains("== DetailDocumentPage ==", screen);
            Assert.Contains("Descargar PDF", screen);
        }

        [Fact]
        public void PendingDebitNoteIsRetried()
        {
            Open("Nota de débito");
            // Note 2 on invoice 1 is seeded as pending in Hacienda; retrying it turns its 1,130.00
            // row to Aceptado.
            Assert.Contains("Estado del Documento:: Hacienda", Do("select ltvDebitNote | 2 | 1 |"));
            Assert.Contains("| 2 | 1 | " + Day(0) + " | CRC 1,130.00 | Aceptado", Do("answer Ejecutar Pendiente"));
        }

        [Fact]
        public void ReceiptLowersTheInvoiceBalance()
        {
            Open("Recibo");
            // The balance is read from the invoice-2 form before anything is registered, so the
            // final check works whatever earlier receipts left.
            decimal before = Balance(Find("2"));
            // With the amount still 0,00, Registrar is refused with this message.
            Assert.Contains("El monto no puede ser mayor que el saldo.", Do("tap Registrar"));
            Do("answer Aceptar");
            // The type step finds the entry by its current text "0,00" and enters one more than
            // the balance.
            Do("type \"0,00\" " + (before + 1));
            Assert.Contains("El monto del recibo no puede ser mayor que el saldo de la factura.", Do("tap Registrar"));
            Do("answer Aceptar");
            // The entry now shows the typed value with two decimals and a comma, so the locator is
            // rebuilt that way: a balance of 1500 gives "1501,00". That value is then replaced by
            // 1000.
            Do("type \"" + (before + 1).ToString("F2").Replace('.', ',') + "\" 1000");
            Assert.Contains("El recibo se creó correctamente.", Do("tap Registrar"));
            Assert.Contains("| 2 | " + Day(0) + " | CRC 1,000.00 | Aplicado", Do("answer Aceptar"));
            // A fresh search must show the balance lowered by exactly 1000.
            Assert.Equal(before - 1000, Balance(Find("2")));
        }

        /// <summary>
        /// Takes the line after the "Saldo" label, turns its decimal comma into a dot and parses it
        /// invariantly, so "2500,50" gives 2500.50. If the label is missing, the split index throws
        /// and the test fails.
        /// </summary>
        static decimal Balance(string form) => decimal.Parse(form.Split("label: Saldo\nlabel: ")[1].Split('\n')[0].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void ReceiptForACashInvoiceIsRefused()
        {
            Open("Recibo");
            // Invoice 1 is a cash invoice, so no receipt can be taken against it.
            Assert.Contains("label: La factura 1 no es a crédito", Find("1"));
        }

        [Fact]
        public void ReceiptDetailDownloadResendPrintVoid()
        {
            Open("Recibo");
            Find("2");
            Do("type \"0,00\" 500");
            Do("tap Registrar");
            Do("answer Aceptar");
            var receipt = Store.All("Document").Last();
            // The row is addressed by the receipt id and invoice 2, and the same locator is reused
            // for each action below.
            string row = "ltvReceipt | " + receipt["documentoId"] + " | 2 |";
            Do("hold " + row);
            Do("tap download.png");
            // The " +" in the pattern lets any run of spaces sit between the label and the amount
            // in the downloaded text.
            Assert.Matches("MONTO RECIBIDO +CRC 500.00", Do("answer Aceptar"));
            Do("back");
            Do("hold " + row);
            Do("tap resend.png");
            Do("tap Reenviar");
            // The resend must leave a Correo entry for the customer's address with the document
            // named "RECIBO DE DINERO".
            Assert.Contains(Store.All("Correo"), m => (string)m["para"] == "maria.rodriguez@correo.test" && (string)m["documento"] == "RECIBO DE DINERO");
            // equix.png closes the open dialog so the next long press reaches the list again.
            Do("tap equix.png");
            Do("hold " + row);
            Do("tap printerc.png");
            Do("pick \"Seleccione el dispositivo\" Impresora");
            Do("tap Imprimir");
            // Printing to the device named Impresora writes to printers/Impresora.txt under
            // FENRETRA_DATA, and the test reads that file back.
            var printed = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("FENRETRA_DATA"), "printers", "Impresora.txt"));
            Assert.Contains("No. " + receipt["documentoId"], printed);
            Do("tap equix.png");
            Do("hold " + row);
            Assert.Contains("¿Desea anular el recibo " + receipt["documentoId"] + "?", Do("tap cancel.png"));
            Do("answer Sí");
            // After the void is confirmed, the same row shows the 500.00 receipt as Anulado.
            Assert.Contains(receipt["documentoId"] + " | 2 | " + Day(0) + " | CRC 500.00 | Anulado", Do("answer Aceptar"));
        }

        [Fact]
        public void ReceiptsFilteredByDates()
        {
            // The list as opened must already hold an Aplicado receipt for the date filter to
            // narrow.
            Assert.Contains("Aplicado", Open("Recibo"));
            Do("tap Búsqueda avanzada");
            Do("date " + Day(0) + " " + Day(-7));
            Do("date " + Day(0) + " " + Day(-1));
            Assert.Contains("ltvReceipt: 0 rows", Do("tap search.png"));
            Do("tap Búsqueda avanzada");
            Do("date " + Day(0) + " " + Day(-7));
            // The week-long range up to today finds the receipt again, shown by its customer's
            // name.
            Assert.Contains("María Rodríguez Mora", Do("tap search.png"));
        }
    }
}
