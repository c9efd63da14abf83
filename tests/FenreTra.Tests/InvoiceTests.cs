// Part of the tests: the invoices list and detail popup and creating and issuing an invoice.
using FenreTraApi;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenreTra.Tests
{
    /// <summary>
    /// Being in xUnit's "server" collection runs this class one test at a time alongside the other
    /// classes in that collection, never in parallel. Its tests depend on this because they add
    /// records to Store and then read them back, for example through LastInvoice or
    /// Store.All("Correo").Last().
    /// </summary>
    [Collection("server")]
    public class InvoiceTests : AppTest
    {
        /// <summary>
        /// xUnit passes in the shared ServerFixture of the "server" collection. The constructor
        /// hands it to AppTest and keeps nothing of its own.
        /// </summary>
        public InvoiceTests(ServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// This resolves a path under the folder named by FENRETRA_DATA, where the app writes
        /// downloads and printer output. If that variable is unset, Path.Combine gets null and
        /// throws.
        /// </summary>
        static string Data(string path) => Path.Combine(Environment.GetEnvironmentVariable("FENRETRA_DATA"), path);

        /// <summary>
        /// Returns the invoice with the highest FacturaId. For invoices added through AddInvoice,
        /// which uses max + 1, that is the one added last. Tests call it right after "Crear
        /// factura" to read the record that tap stored.
        /// </summary>
        static JObject LastInvoice() => Store.All("Factura").OrderBy(f => (long)f["FacturaId"]).Last();

        /// <summary>A copy of seeded invoice 1 for a customer of its own, registered today in the given state.</summary>
        static JObject AddInvoice(string customer, int estado, string documentoTipo = "1")
        {
            // The deep clone leaves seeded invoice 1 untouched while the copy gets a new id,
            // customer, key and state.
            var invoice = (JObject)Store.Find("Factura", "FacturaId", 1).DeepClone();
            // The id is one past the highest FacturaId across both Factura and Tiquete, so it
            // cannot collide with a ticket: if the largest is 12, the copy gets 13. It is written
            // to both FacturaId and facturaEncabezado_id.
            invoice["FacturaId"] = invoice["facturaEncabezado_id"] = Store.All("Factura").Concat(Store.All("Tiquete")).Max(f => (long)f["FacturaId"]) + 1;
            invoice["ClienteNombre"] = customer;
            // Keeps the first 40 characters of the seeded key and appends the id padded to 10
            // digits, so id 13 gives "...0000000013". Each copy thus gets its own 50-character
            // key, and tests later look for it in the XML and the IVA-on-credit reference.
            invoice["Clave"] = ((string)invoice["Clave"]).Substring(0, 40) + ((long)invoice["FacturaId"]).ToString("D10");
            invoice["DocumentoTipo"] = documentoTipo;
            invoice["FechaRegistro"] = DateTime.Now;
            // The state is set before Store.Add, so the record is already in that state when the
            // app first lists it.
            Docs.SetState(invoice, estado);
            // Tests keep the returned object and later read or change it: RetryPendingInvoice
            // checks its Estado and RejectedInvoiceIsReversedOnce sets Reversado on it. They rely
            // on it being the record the server sees.
            return Store.Add("Factura", invoice);
        }

        /// <summary>From the invoices list: a new invoice for María with one line of agua (its CABYS code blank or not).</summary>
        void NewInvoiceWithLine(bool cabys = true)
        {
            Do("tap add.png");
            Do("tap Agregar cliente");
            Do("select ltvCustomers María");
            Do("tap Agregar producto");
            Do("select ltvProduct Agua");
            // The method leaves the product editor open. Callers tap "Agregar producto" themselves
            // to add the line, or first change the tax, exoneration or CABYS.
            if (!cabys)
            {
                // Typing nothing after the label empties the CABYS entry, so the line reaches the
                // save check with a blank code.
                Do("type CABYS ");
            }
        }

        // The invoice list shows its invoices again after a search in the customer lookup of a new invoice.
        [Fact]
        public void ListComesBackUnfilteredAfterACustomerSearch()
        {
            SignIn();
            Do("tap add.png");
            Do("tap Agregar cliente");
            Do("type search zzz");
            Do("back");
            // The first back closes the customer lookup and the second closes the new invoice
            // form, returning to the invoices list.
            var screen = Do("back");
            Assert.StartsWith("== Facturas ==", screen);
            Assert.DoesNotContain("lstFacturas: 0 rows", screen);
        }

        [Fact]
        public void ListSearchAndAdvancedFilter()
        {
            // Six copies: the first is rejected (state 6) and the other five accepted (state 5).
            // This gives the search two pages of matches and gives the state filter exactly one
            // rejected new invoice.
            for (int i = 0; i < 6; i++)
            {
                AddInvoice("Lista Prueba " + i, i == 0 ? 6 : 5);
            }
            var screen = SignIn();
            // The list shows 5 rows per page, so the seeded invoices plus these six need at least
            // two pages.
            Assert.Contains("list lstFacturas: 5 rows", screen);
            Assert.Matches(@"page 1 of [2-9]", screen);
            screen = Do("type Buscar lista prueba");
            Assert.Contains("list lstFacturas: 5 rows", screen);
            // All six "Lista Prueba" invoices match, and at 5 per page that makes exactly 2 pages.
            Assert.Contains("page 1 of 2", screen);
            Assert.DoesNotContain("María", screen);
            // A search by this number matches María's invoices and none of the new copies.
            screen = Do("type Buscar 109870654");
            Assert.Contains("María Rodríguez Mora", screen);
            Assert.DoesNotContain("Lista Prueba", screen);
            // Clearing the search brings back the full first page of 5 rows.
            Assert.Contains("list lstFacturas: 5 rows", Do("type Buscar "));

            Do("tap Búsqueda avanzada");
            Do("pick Estado Rechazado");
            // Only "Lista Prueba 0" was added as rejected, and no accepted row survives the
            // filter.
            screen = Do("tap search.png");
            Assert.Contains("Lista Prueba 0", screen);
            Assert.DoesNotContain("Aceptado", screen);
        }

        [Fact]
        public void RetryPendingInvoice()
        {
            // State 1 shows as "Firmando" in the detail, so the app treats the invoice as pending
            // and offers to run it.
            var invoice = AddInvoice("Pendiente Prueba", 1);
            SignIn();
            Assert.Contains("Estado del Documento:: Firmando", Do("select lstFacturas Pendiente Prueba"));
            // The row keeps the seeded total of 66,600.00 from invoice 1 and ends Aceptado once
            // Hacienda's answer comes back.
            Assert.Matches("Pendiente Prueba \\| \\d+ \\| [-0-9]+ \\| CRC 66,600.00 \\| Aceptado", Do("answer Ejecutar Pendiente"));
            Assert.Equal(5, (int)invoice["Estado"]);
        }

        [Fact]
        public void IssuedInvoiceDetailActions()
        {
            var invoice = AddInvoice("Detalle Prueba", 5);
            SignIn();
            Do("type Buscar detalle prueba");
            // The search leaves only this invoice, so row 1 is it.
            var screen = Do("hold lstFacturas 1");
            // An accepted invoice offers Hacienda's response XML but not a reversal;
            // RejectedInvoiceIsReversedOnce shows the reversal appearing for a rejected one.
            Assert.Contains("image imgDownloadXMLResponse", screen);
            Assert.DoesNotContain("imgReverse", screen);
            Assert.Contains("El documento PDF se descargó", Do("tap imgDownloadPDF"));
            Assert.Contains("FACTURA ELECTRONICA", Do("answer Aceptar"));
            // Downloads are named by FacturaId under Download: Factura_<id>.pdf, Factura_<id>.xml
            // and Factura_<id>_respuesta.xml.
            Assert.True(File.Exists(Data("Download/Factura_" + invoice["FacturaId"] + ".pdf")));
            Do("back");

            Do("hold lstFacturas 1");
            Do("tap imgDownloadXML");
            Do("answer Aceptar");
            Do("tap imgDownloadXMLResponse");
            Do("answer Aceptar");
            Assert.Contains("<Clave>" + invoice["Clave"] + "</Clave>", File.ReadAllText(Data("Download/Factura_" + invoice["FacturaId"] + ".xml")));
            Assert.Contains("<Mensaje>1</Mensaje>", File.ReadAllText(Data("Download/Factura_" + invoice["FacturaId"] + "_respuesta.xml")));

            screen = Do("tap resend.png");
            Assert.Contains("compras@lasabana.test", screen);
            Assert.Contains("facturacion@lasabana.test", screen);
            Assert.StartsWith("== Facturas ==", Do("tap Reenviar"));
            // The mail goes to both of the customer's contacts shown on the resend screen, joined
            // by a semicolon.
            Assert.Equal("compras@lasabana.test;facturacion@lasabana.test", (string)Store.All("Correo").Last()["para"]);

            Do("hold lstFacturas 1");
            Do("tap printerc.png");
            Do("pick \"Seleccione el dispositivo\" Impresora");
            Do("tap Imprimir");
            // The printer named in the picker writes its output to printers/<name>.txt under the
            // data folder.
            Assert.Contains("Detalle Prueba", File.ReadAllText(Data("printers/Impresora.txt")));
            Do("back");

            Do("hold lstFacturas 1");
            screen = Do("tap clone.png");
            Assert.StartsWith("== Crear factura ==", screen);
            Assert.Contains("entry [Ingrese el nombre]: Detalle Prueba", screen);
            Assert.Contains("2 | Consultoría en TI (hora)", screen);
            // The clone carries over the seeded line, 2 hours of consultancy, and its total of
            // 66600,00.
            Assert.Contains("66600,00", screen);
        }

        // The viewer's print sends the downloaded PDF to the printer; the viewer stays open.
        [Fact]
        public void IssuedInvoicePdfIsPrintedFromTheViewer()
        {
            var invoice = AddInvoice("Imprimir Prueba", 5);
            SignIn();
            Do("type Buscar imprimir prueba");
            Do("hold lstFacturas 1");
            Do("tap imgDownloadPDF");
            Do("answer Aceptar");
            Assert.Contains("FACTURA ELECTRONICA", Do("tap printer.png"));
            var file = "Factura_" + invoice["FacturaId"] + ".pdf";
            // The viewer's print copies the downloaded PDF byte for byte to printers/ under the
            // same file name.
            Assert.Equal(File.ReadAllBytes(Data("Download/" + file)), File.ReadAllBytes(Data("printers/" + file)));
        }

        // A rejected invoice is reversed once from its popup and keeps its state; a refused reversal says so.
        [Fact]
        public void RejectedInvoiceIsReversedOnce()
        {
            var other = AddInvoice("Reversada Prueba", 6);
            var invoice = AddInvoice("Reversar Prueba", 6);
            SignIn();
            // With no search, the test expects row 1 to be the invoice added last, "Reversar
            // Prueba".
            Do("hold lstFacturas 1");
            Assert.Contains("El documento se reversó correctamente.", Do("tap imgReverse"));
            Assert.StartsWith("== Facturas ==", Do("answer Aceptar"));
            Assert.True((bool)invoice["Reversado"]);
            // Reversing sets Reversado but leaves Estado at 6, rejected.
            Assert.Equal(6, (int)invoice["Estado"]);
            Assert.DoesNotContain("imgReverse", Do("hold lstFacturas 1"));
            Do("back");

            // Reversed elsewhere after the list was loaded: the server refuses it.
            Do("type Buscar reversada prueba");
            Do("hold lstFacturas 1");
            // This changes the stored record behind the list the app already loaded, so the popup
            // still offers the reversal that the server then refuses.
            other["Reversado"] = true;
            Assert.Contains("No se pudo reversar el documento.", Do("tap imgReverse"));
        }

        [Fact]
        public void ReceiptAndVatPaymentOpenFromTheDetail()
        {
            var invoice = AddInvoice("Noventa Prueba", 5, "10");
            SignIn();
            Do("type Buscar noventa prueba");
            Do("hold lstFacturas 1");
            // The receipt form opens with the invoice's FacturaId already in its invoice-number
            // entry.
            Assert.Contains("entry [Ingrese el número de factura]: " + invoice["FacturaId"], Do("tap imgReceipt"));
            Do("back");
            Do("hold lstFacturas 1");
            Assert.Contains("PAGO DEL IVA A CRÉDITO del documeto: " + invoice["FacturaId"], Do("tap imgPayInvoice90Days"));
        }

        [Fact]
        public void ProformaLineOpensWithItsStock()
        {
            // Its line comes without the product's code; its stock (120 of 10) is found by the product's id.
            SignIn();
            Do("menu");
            Do("select navigationDrawerList Proforma");
            Do("hold lstProformas Comercial");
            Do("tap imgInvoice");
            Assert.Contains("label: Con existencias", Do("select lvtProducts 1"));
            Assert.StartsWith("== Crear factura ==", Do("tap Editar producto"));
        }

        [Fact]
        public void IssueInvoiceInDollars()
        {
            SignIn();
            Do("tap add.png");
            Do("tap Agregar cliente");
            Do("select ltvCustomers María");
            Do("pick coinPicker Dólar estadounidense");
            // The fetched rate is 512,1 colones per dollar. Amounts on these screens use a decimal
            // comma.
            Assert.Contains("entry [Tipo de cambio]: 512,1", Do("tap Obtener tipo de cambio"));
            Do("tap Agregar producto");
            Do("select ltvProduct Agua");
            Do("type Precio 2,5");
            // A 10% discount on the water line: at the later quantity of 3 × 2,5 = 7,5 that is
            // 0.75.
            Do("type Descuento 10");
            Do("tap Agregar producto");
            Do("tap Agregar producto");
            Do("select ltvProduct Consultoría");
            Do("type Precio 40");
            Do("tap Agregar producto");
            Do("select lvtProducts Agua");
            // The two screens are joined so the edited row is found whichever one shows it:
            // quantity 3 at 2,5 gives 7,5.
            Assert.Contains("3 | Agua mineral 600 ml | 2,5 | 7,5", Do("type Cantidad 3") + Do("tap Editar producto"));
            Do("tap add.png");
            Do("tap add.png");
            Do("pick otherchargesPicker Otros cargos");
            Do("type txtOtherDocumentType Timbre");
            Do("type Ingrese el detalle Cargo fijo");
            Do("type txtAmountCharge 1,5");
            Do("tap Guardar cargo");
            var screen = Do("tap Cerrar");
            // 7.50 + 40 - 0.75 discount + 6.08 tax (13% of 46.75) + 1.50 other charge
            Assert.Contains("label: 54,33", screen);
            Assert.Contains("Vista previa de factura", Do("tap Vista previa del formato"));
            Do("back");

            Assert.Contains("La factura se creó correctamente", Do("tap Crear factura"));
            Assert.Contains("La factura en PDF se descargó", Do("answer Aceptar"));
            var pdf = Do("answer Aceptar");
            // The subtotal is the lines before discount and tax: 7.50 + 40 = 47.50.
            Assert.Contains("Subtotal                       USD 47.50", pdf);
            Assert.Contains("TOTAL                          USD 54.33", pdf);
            var invoice = LastInvoice();
            // The stored invoice keeps the rate used on the form.
            Assert.Equal(512.1m, (decimal)invoice["TipoCambio"]);
            Assert.Equal(2, ((JArray)invoice["doc_facturaDetalle"]).Count);
            // Other charges are stored in colones: 1.50 USD × 512.1 = 768.15.
            Assert.Equal(768.15m, (decimal)invoice["monto_otrosCargos"]);
            // Only this test's PDF is in Download, matched by the pattern Factura_*.pdf.
            Assert.Single(Directory.GetFiles(Data("Download"), "Factura_*.pdf"));
            Do("back");
            // The new invoice appears in the list by customer name and its FacturaId.
            Assert.Contains("María Rodríguez Mora | " + invoice["FacturaId"] + " |", Do("back"));
        }

        [Fact]
        public void SaveNeedsCustomerLineAndCabys()
        {
            SignIn();
            // The count is taken before the attempts so that the final check proves none of the
            // refused saves stored an invoice.
            int count = Store.All("Factura").Count;
            Do("tap add.png");
            // Checks run in order: customer first, then at least one line, then each line's CABYS
            // code.
            Assert.Contains("Debe seleccionar un cliente.", Do("tap Crear factura"));
            Do("answer Aceptar");
            Do("tap Agregar cliente");
            Do("select ltvCustomers María");
            Assert.Contains("Debe agregar al menos una línea de detalle.", Do("tap Crear factura"));
            Do("answer Aceptar");
            Do("tap Agregar producto");
            Do("select ltvProduct Agua");
            Do("type CABYS ");
            Do("tap Agregar producto");
            Assert.Contains("Debe incluir el código Cabys en la línea Agua mineral 600 ml", Do("tap Crear factura"));
            Assert.Equal(count, Store.All("Factura").Count);
        }

        [Fact]
        public void DeletingTheOnlyLineLeavesNone()
        {
            SignIn();
            NewInvoiceWithLine();
            Do("tap Agregar producto");
            Do("select lvtProducts Agua");
            Do("tap Eliminar producto");
            // Confirming the deletion empties the lines grid, and the save then refuses as for a
            // form with no lines.
            Assert.Contains("lvtProducts: (Cantidad | Descripción | Precio | Total) 0 rows", Do("answer Sí"));
            Assert.Contains("Debe agregar al menos una línea de detalle.", Do("tap Crear factura"));
        }

        [Fact]
        public void ExonerationLookupFillsTheLine()
        {
            // A seeded exoneration number fills type, institution, date and percent; an unknown one says so.
            SignIn();
            NewInvoiceWithLine();
            Do("tap btnExoneration");
            Do("type \"Ingrese el número de documento\" AL-00012345-24");
            var screen = Do("tap search.png");
            // The lookup fills the exoneration type, the institution, the date 2024-03-01 and 13
            // percent from the seeded record.
            Assert.Contains("exonerationPicker [Tipo de documento de exoneración]: Autorizado por ley especial {", screen);
            Assert.Contains("exonerationInstitutionPicker [Institución emisora]: Ministerio de Hacienda {", screen);
            Assert.Contains("date: 2024-03-01", screen);
            Assert.Contains("entry [Ingrese el porcentaje]: 13", screen);
            // A number that only partly matches the seeded one, "AL-0", is reported as not found.
            Do("type \"Ingrese el número de documento\" AL-0");
            Assert.Contains("dialog: Mensaje: No se encontró la información solicitada.", Do("tap search.png"));
        }

        [Fact]
        public void ExonerationAndContingencyReachTheInvoice()
        {
            SignIn();
            NewInvoiceWithLine();
            Do("tap btnExoneration");
            Do("pick exonerationPicker Compras autorizadas");
            Do("type Ingrese el número de documento AL-123");
            Do("pick exonerationInstitutionPicker Ministerio de Hacienda");
            Do("type Ingrese el porcentaje 50");
            // After saving, the product editor shows the exoneration number.
            Assert.Contains("entry: AL-123", Do("tap Guardar"));
            // 13% of 800 is 104, half of it exonerated.
            Assert.Contains("label: 52,00", Do("tap Agregar producto"));
            Do("tap information.png");
            Do("type \"Número del documento\" 123456");
            Do("type Motivo Sin internet");
            // Activating contingency stores the document number and reason on the invoice as
            // Contingencia numero and razon.
            Do("tap Activar");
            Do("tap Crear factura");
            var invoice = LastInvoice();
            var line = invoice["doc_facturaDetalle"][0];
            Assert.Equal("AL-123", (string)line["exoneracion_numero_documento"]);
            Assert.Equal(52m, (decimal)line["doc_facturaImpuesto"][0]["monto_exonerado"]);
            Assert.Equal("123456", (string)invoice["Contingencia"]["numero"]);
            Assert.Equal("Sin internet", (string)invoice["Contingencia"]["razon"]);
        }

        [Fact]
        public void IvaOnCreditPicksTheCreditInvoice()
        {
            // A type "2" invoice for customer id 2 is the document the IVA-on-credit list offers
            // to pick for María. Cliente_id is set on the returned object after Store.Add.
            var credit = AddInvoice("María Rodríguez Mora", 5, "2");
            credit["Cliente_id"] = 2;
            SignIn();
            NewInvoiceWithLine();
            Do("tap Agregar producto");
            Do("pick typePayPicker Consignación");
            // The option appears once the payment type is Consignación.
            Do("tap Factura con IVA a crédito");
            // Picking row 1 shows the credit invoice's key, and the saved invoice carries that key
            // as its first reference.
            Assert.Contains("label: " + credit["Clave"], Do("select ltvInvoiceIVA 1"));
            Do("tap Crear factura");
            var invoice = LastInvoice();
            // Linking the credit invoice stores the new invoice with DocumentoTipo "3".
            Assert.Equal("3", (string)invoice["DocumentoTipo"]);
            Assert.Equal((string)credit["Clave"], (string)invoice["InformacionReferencia"][0]["numero"]);
        }

        // Paid by card, an IVA 4% line's tax is given back as IVA devuelto, and the issued invoice carries it.
        [Fact]
        public void CardPaymentGivesBackTheTaxOfAFourPercentLine()
        {
            SignIn();
            NewInvoiceWithLine();
            // The water line is 800, so at 4% its tax is 32.
            Do("pick taxesPicker IVA 4%");
            Do("tap Agregar producto");
            // Transfer gives back nothing; only the card payment returns the 32.
            Assert.Contains("label: IVA devuelto\nlabel: 0,00", Do("pick paymentPicker Transferencia"));
            Assert.Contains("label: IVA devuelto\nlabel: 32,00", Do("pick paymentPicker Tarjeta"));
            Do("tap Crear factura");
            Assert.Equal(32m, (decimal)LastInvoice()["IvaDevuelto"]);
        }

        [Fact]
        public void LineQuantityStockAndCreditDays()
        {
            SignIn();
            int count = Store.All("Factura").Count;
            Do("tap add.png");
            Do("tap Agregar cliente");
            Do("select ltvCustomers María");
            Do("tap Agregar producto");
            Do("select ltvProduct Café");
            Do("type Cantidad 0");
            // A quantity of 0 is refused before any stock check.
            Assert.Contains("La cantidad debe ser mayor que cero.", Do("tap Agregar producto"));
            Do("answer Aceptar");
            // 40 in stock: more asks first, and No keeps the line out.
            Do("type Cantidad 50");
            Assert.Contains("No hay existencias suficientes", Do("tap Agregar producto"));
            // No returns to the product editor with the line not added; tapping "Agregar producto"
            // again asks again, and Sí adds the 50 despite the 40 in stock.
            Assert.StartsWith("== Agregar producto ==", Do("tap No"));
            Do("tap Agregar producto");
            Assert.Contains("50 | Café sin tostar 1 kg", Do("tap Sí"));
            Do("pick typePayPicker Crédito");
            // With Crédito, days of credit are required; both an untouched and a cleared entry are
            // refused.
            Assert.Contains("Debe ingresar los días de crédito.", Do("tap Crear factura"));
            Do("answer Aceptar");
            Do("type \"Días de crédito\" ");
            Assert.Contains("Debe ingresar los días de crédito.", Do("tap Crear factura"));
            Do("answer Aceptar");
            // Neither refusal stored an invoice; only the save with 30 days does.
            Assert.Equal(count, Store.All("Factura").Count);
            Do("type \"Días de crédito\" 30");
            Do("tap Crear factura");
            Assert.Equal(30, (int)LastInvoice()["DiasCredito"]);
        }

        [Fact]
        public void ServiceChargeFollowsTheLines()
        {
            SignIn();
            NewInvoiceWithLine();
            Do("tap Agregar producto");
            Do("tap add.png");
            Do("tap add.png");
            Do("pick otherchargesPicker Impuesto de servicio 10%");
            Do("type Ingrese el detalle Servicio");
            Do("tap Guardar cargo");
            // The 10% service charge on the single 800 line is 80.
            Assert.Contains("label: 80,00", Do("tap Cerrar"));
            Do("select lvtProducts Agua");
            Do("type Cantidad 2");
            // 10% of 1600, and 1600 + 208 tax + 160.
            var screen = Do("tap Editar producto");
            // The charge follows the edited line: 10% of 2 × 800 = 160.
            Assert.Contains("label: 160,00", screen);
            Assert.Contains("label: 1968,00", screen);
        }

        [Fact]
        public void ThirdPartyChargeReachesTheInvoice()
        {
            SignIn();
            NewInvoiceWithLine();
            Do("tap Agregar producto");
            Do("tap add.png");
            Do("tap add.png");
            Do("pick otherchargesPicker Cobro de un tercero");
            Do("pick idPickerTipoId Cédula Física");
            Do("type txtIdNumberThird 114560789");
            Do("type txtNameThird Carlos Jiménez Solano");
            Do("type Ingrese el detalle Flete");
            Do("type txtAmountCharge 500");
            Do("tap Guardar cargo");
            Do("tap Cerrar");
            Do("tap Crear factura");
            // The third party's identification and name entered on the charge form are stored on
            // the invoice's first other charge.
            var charge = LastInvoice()["doc_facturaOtrosCargos"][0];
            Assert.Equal("114560789", (string)charge["numeroIdentidadTercero"]);
            Assert.Equal("Carlos Jiménez Solano", (string)charge["nombreTercero"]);
        }
    }
}
