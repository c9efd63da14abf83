/*
 * Backs the detail popup for one issued document read from "dataDocument". Invoices and tickets
 * become a Factura and notes a Document, so exactly one of invoice and note is set. The
 * constructor derives the button flags from the kind and state and binds each command. Tipo and Id
 * give the type code and number from whichever record is set. Each action either closes the popup
 * and opens the next page, handing data over through secure storage keys, or calls the server with
 * the stored company and token. After a successful reversal, the callback passed in by the caller
 * runs.
 */
using System;
using System.ComponentModel;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Interfaces;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// The detail popup of an issued document stored under "dataDocument": an invoice or ticket
    /// (name "Factura" or "Tiquete", a Factura row) or a note ("Nota Credito", "Nota Debito", a
    /// Document row).
    /// </summary>
    public class DetailDocumentVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The kind's display name selects which record is parsed, and also the type code, the
        /// report key, the default format and the file names.
        /// </summary>
        readonly string name;
        readonly Factura invoice;
        readonly Document note;
        readonly Action reversed;

        public bool IsNote { get; set; }
        public bool PermiteAccion { get; set; }
        public bool IsInvoice90Days { get; set; }
        public bool IsReverse { get; set; }
        public bool IsRequest { get; set; }
        public string CloneButton { get; set; } = Languages.Clone;
        public string ConvertButton { get; set; } = Languages.Convert;
        public string Reverse { get; set; } = Languages.Reverse;

        public Command creditNoteCommand { get; set; }
        public Command receiptCommand { get; set; }
        public Command payInvoice90DaysCommand { get; set; }
        public Command cloneIvoiceCommand { get; set; }
        public Command convertIvoiceCommand { get; set; }
        public Command downloadPDFCommand { get; set; }
        public Command downloadXMLCommand { get; set; }
        public Command downloadXMLResponseHaciendaCommand { get; set; }
        public Command resendCommand { get; set; }
        public Command printCommand { get; set; }
        public Command reverseDocumentCommand { get; set; }

        /// <param name="reversed">Run once the document is reversed: the list page it was held on reloads.</param>
        public DetailDocumentVM(string name, Action reversed)
        {
            this.name = name;
            this.reversed = reversed;
            // PrintPageVM picks the document kind by this name.
            CrossSecureStorage.Current.SetValue("nameDocumentPrint", name);
            // Parsed once here. Every action works from this copy, including the change made by
            // the 90-day command.
            string json = CrossSecureStorage.Current.GetValue("dataDocument");
            if (name == "Factura" || name == "Tiquete")
            {
                invoice = JsonConvert.DeserializeObject<Factura>(json);
                // Notes and receipts are made from an invoice or ticket, not from a note.
                IsNote = true;
                PermiteAccion = true;
                // A sale on VAT credit (90 days) can have its VAT paid with a new invoice.
                IsInvoice90Days = name == "Factura" && (invoice.DocumentoTipo == "2" || invoice.DocumentoTipo == "10");
            }
            else
            {
                note = JsonConvert.DeserializeObject<Document>(json);
            }
            // Since only one record is set, the state and the reversed flag come from it. For
            // example, a document with Estado 6 that is not yet reversed shows both buttons, while
            // one with Estado 5 shows only the answer download.
            int estado = invoice?.Estado ?? note.Estado;
            // Hacienda's answer exists once the document was accepted (5) or rejected (6).
            IsRequest = estado >= 5;
            // A rejected document (6) is reversed once.
            IsReverse = estado == 6 && !(invoice?.Reversado ?? note.Reversado);

            creditNoteCommand = new Command(() => OpenNote(Languages.CreditNote, "NC"));
            receiptCommand = new Command(() => OpenNote(Languages.Receipt, "RC"));
            payInvoice90DaysCommand = new Command(() =>
            {
                // The type is set to "3" on this copy before OpenEditor serializes it, so the
                // editor receives that type. The copy keeps the change while the popup lives.
                invoice.DocumentoTipo = "3";
                OpenEditor(true);
            });
            // Clone keeps the kind and Convert switches it: an invoice clones to the invoice
            // editor and converts to the ticket editor, and a ticket does the reverse.
            cloneIvoiceCommand = new Command(() => OpenEditor(name == "Factura"));
            convertIvoiceCommand = new Command(() => OpenEditor(name != "Factura"));
            downloadPDFCommand = new Command(DownloadPDF);
            downloadXMLCommand = new Command(() => DownloadXML(false));
            downloadXMLResponseHaciendaCommand = new Command(() => DownloadXML(true));
            resendCommand = new Command(Resend);
            reverseDocumentCommand = new Command(ReverseDocument);
            printCommand = new Command(async () =>
            {
                // The print popup replaces this one and reads the kind stored in the constructor.
                await Application.Current.MainPage.Navigation.PopPopupAsync();
                await Application.Current.MainPage.Navigation.PushPopupAsync(new PrintPage(null));
            });
        }

        /// <summary>
        /// FC for invoices, TQ for tickets, otherwise the note's own Tipo.
        /// </summary>
        string Tipo => name == "Factura" ? "FC" : name == "Tiquete" ? "TQ" : note.Tipo;

        /// <summary>
        /// Used in the storage keys, the server calls and the file names.
        /// </summary>
        long Id => invoice?.FacturaId ?? note.documentoId;

        /// <summary>
        /// The note (or receipt) search page, with this document's number filled in.
        /// </summary>
        async void OpenNote(string title, string type)
        {
            // The number and type reach the note page only through these keys.
            CrossSecureStorage.Current.SetValue("numberDocument", Id.ToString());
            CrossSecureStorage.Current.SetValue("TipoDocumento", Tipo);
            await Application.Current.MainPage.Navigation.PopPopupAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new CreateCreditNote(title, type));
        }

        /// <summary>
        /// The invoice or ticket editor filled from this document, which it reads from "getInvoice".
        /// </summary>
        async void OpenEditor(bool toInvoice)
        {
            // The whole Factura is stored as JSON, including any DocumentoTipo changed by the
            // 90-day command.
            CrossSecureStorage.Current.SetValue("getInvoice", JsonConvert.SerializeObject(invoice));
            await Application.Current.MainPage.Navigation.PopPopupAsync();
            await Application.Current.MainPage.Navigation.PushAsync(toInvoice ? (Page)new CrearFacturaPage() : new CrearTiquetePage());
        }

        async void DownloadPDF()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Downloading))
                {
                    // The per-kind key of a stored report format, for example "Nota Credito" reads
                    // "SelectedFormatCreditNote". Any name not matched before counts as a debit
                    // note.
                    string key = name == "Factura" ? "Invoice" : name == "Tiquete" ? "Ticket" : name == "Nota Credito" ? "CreditNote" : "DebitNote";
                    string format = CrossSecureStorage.Current.GetValue("SelectedFormat" + key);
                    if (string.IsNullOrEmpty(format))
                    {
                        // With no stored format, each kind falls back to its own default report.
                        format = name == "Factura" ? "ReporteFactura2" : name == "Tiquete" ? "ReporteTiquetePos" : name == "Nota Credito" ? "ReporteNotaCredito2" : "ReporteNotaDebito2";
                    }
                    long cia = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                    string token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    // Invoices and tickets call the Factura report with series, branch and
                    // terminal. Notes call the Document report, which also takes the note's Tipo.
                    byte[] pdf = invoice != null
                        ? await new Factura { Cia_id = cia, Token = token }.GetReportPDFFormat("", invoice.FacturaId, format, invoice.Serie_id, invoice.Sucursal_id, invoice.Terminal_id, false)
                        : await new Document { Cia_id = cia, Token = token }.GetReportPDFFormat("", note.documentoId, format, note.Serie_id, note.Sucursal_id, note.Terminal_id, note.Tipo, false);
                    // Spaces are dropped from the name and the id is appended, so "Nota Credito"
                    // with id 57 gives "NotaCredito_57.pdf".
                    string file = DependencyService.Get<IFiles>().DownloadPdfFile(pdf, name.Replace(" ", "") + "_" + Id + ".pdf");
                    // The saved path is kept under "filePDF" and also appended to the message.
                    CrossSecureStorage.Current.SetValue("filePDF", file);
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseDownloadDocumentPDF + file, Languages.Accept);
                    await Application.Current.MainPage.Navigation.PopPopupAsync();
                    // The viewer receives the downloaded bytes, not the saved file.
                    await Application.Current.MainPage.Navigation.PushAsync(new PdfViewerPage(pdf));
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessagePdf, Languages.Accept);
            }
        }

        /// <summary>
        /// The signed XML of the document, or Hacienda's answer to it.
        /// </summary>
        async void DownloadXML(bool answer)
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Downloading))
                {
                    Factura invoiceSL = new Factura { Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                    // Both XML kinds go through the Factura service with the type code, so notes
                    // download through it as well.
                    byte[] xml = await invoiceSL.GetXML(Tipo, Id, answer);
                    // The answer file gets a "_respuesta" suffix, for example
                    // "Factura_12_respuesta.xml", so its name differs from the signed XML's.
                    string file = DependencyService.Get<IFiles>().DownloadXMLFile(xml, name.Replace(" ", "") + "_" + Id + (answer ? "_respuesta" : "") + ".xml");
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, (answer ? Languages.MessageResponseDownloadXMLHacienda : Languages.MessageResponseDownloadXMLApproved) + file, Languages.Accept);
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, answer ? Languages.ErrorMessageXMLHacienda : Languages.ErrorMessageXMLApproved, Languages.Accept);
            }
        }

        /// <summary>
        /// Records the rejected document as reversed.
        /// </summary>
        async void ReverseDocument()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Reversing))
                {
                    long cia = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                    string token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    // Invoices and tickets send their type code with the id; notes send only their
                    // documentoId.
                    Reply<string> response = invoice != null
                        ? await new Factura { Cia_id = cia, Token = token }.ReverseDocument(Tipo, invoice.FacturaId)
                        : await new Document { Cia_id = cia, Token = token }.ReverseDocument(note.documentoId);
                    // On a refusal the popup stays open and the callback is not run.
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDocumentReverseMessage, Languages.Accept);
                        return;
                    }
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseReverseDocument, Languages.Accept);
                    await Application.Current.MainPage.Navigation.PopPopupAsync();
                    // The callback runs only after the popup has closed.
                    reversed();
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDocumentReverseMessage, Languages.Accept);
            }
        }

        /// <summary>
        /// The customer's contacts popup, which resends "dataDocument" of kind "resendDocument".
        /// </summary>
        async void Resend()
        {
            try
            {
                Cliente customerSL = new Cliente { Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                // The customer is fetched from the server by the record's customer id, so the
                // popup gets that customer's current contacts.
                Cliente customer = await customerSL.GetOne(invoice?.Cliente_id ?? note.cliente_id);
                // The kind name is kept for the contacts popup's resend.
                CrossSecureStorage.Current.SetValue("resendDocument", name);
                await Application.Current.MainPage.Navigation.PopPopupAsync();
                await Application.Current.MainPage.Navigation.PushPopupAsync(new ContactosCliente(customer, Languages.ResendDocuments));
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorResendMessage, Languages.Accept);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
