/*
 * Manages one customer's contact e-mails inside a popup and resends a stored document to all of
 * them. The constructor starts loading the list from the server. Each add or delete changes the
 * caller's list, posts the whole list back, and then reloads from the server. Resending reads from
 * secure storage the kind of document, the document itself and the chosen report format, then asks
 * the server to mail the PDF to every contact, with the addresses joined by semicolons.
 */
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// The customer's contact e-mails (ContactosCliente popup): add, delete, and resend the
    /// document named by "resendDocument" to them.
    /// </summary>
    public class ContactosVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Only Cliente_id is used, as the key for loading and saving contacts.
        /// </summary>
        Cliente customer;

        /// <summary>
        /// Read once from "ciaFCL" at construction and parsed for every request.
        /// </summary>
        public string Cia_id { get; set; }

        string title, email;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        /// <summary>
        /// The address being typed.
        /// </summary>
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// Shows "Resend": the popup was opened to resend a receipt or a quote.
        /// </summary>
        public bool IsReceipt { get; set; }

        bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        int height;
        public int Height
        {
            get { return height; }
            set
            {
                height = value;
                OnPropertyChanged(nameof(Height));
            }
        }

        /// <summary>
        /// Starts as an empty collection, so the view has a list to bind while the first load is
        /// still running.
        /// </summary>
        ObservableCollection<Contactos> contacts = new ObservableCollection<Contactos>();
        public ObservableCollection<Contactos> Contacts
        {
            get { return contacts; }
            set
            {
                contacts = value;
                OnPropertyChanged(nameof(Contacts));
            }
        }

        public Command resendReceiptCommand { get; set; }

        public ContactosVM(Cliente pCustomer, string title)
        {
            customer = pCustomer;
            this.title = title;
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            // True only when the title equals one of these two localized strings, so callers must
            // pass those exact Languages values.
            IsReceipt = title == Languages.ResendReceipt || title == Languages.ResendDocuments;
            resendReceiptCommand = new Command(ResendDocument);
            // async void: the constructor returns before the contacts arrive.
            GetContacts();
        }

        async void GetContacts()
        {
            try
            {
                var list = await NewContacts().GetContacts(customer.Cliente_id.ToString());
                int buttonId = 0;
                // Numbers the rows 0, 1, 2 and so on, so a row's ButtonID is the index that
                // DeletetoList expects.
                list.ForEach(c => c.ButtonID = buttonId++);
                Contacts = new ObservableCollection<Contactos>(list);
                IsVisible = Contacts.Count > 0;
                // 100 per contact; for example, 3 contacts give 300.
                Height = Contacts.Count * 100;
            }
            catch (Exception)
            {
                // On failure the list is hidden, but Contacts keeps whatever it held before.
                IsVisible = false;
            }
        }

        /// <summary>
        /// Adds the typed e-mail to the list and saves the list.
        /// </summary>
        public async void SaveListContacts(List<Contactos> listContacts)
        {
            if (string.IsNullOrEmpty(Email) || !EmailFormat.IsValidEmail(Email))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorEmail, Languages.Accept);
                return;
            }
            // The trimmed address is added to the caller's list before saving, so that list keeps
            // it even if the save fails.
            listContacts.Add(new Contactos { email = Email.Trim() });
            if (await Save(listContacts, Languages.Save))
            {
                // Cleared only after a successful save, so the typed address stays for a retry.
                Email = "";
            }
        }

        public async void DeletetoList(List<Contactos> listContacts, int index)
        {
            // index must be valid in listContacts. The prompt shows the address that would be
            // removed.
            bool answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.EliminateContact + " " + listContacts[index].email + "?", Languages.Yes, Languages.No);
            if (!answer)
            {
                return;
            }
            // Removed only after the user answers yes; the whole remaining list is then posted.
            listContacts.RemoveAt(index);
            await Save(listContacts, Languages.Eliminate);
        }

        async System.Threading.Tasks.Task<bool> Save(List<Contactos> listContacts, string loading)
        {
            try
            {
                using (UserDialogs.Instance.Loading(loading, null, null, true, MaskType.Black))
                {
                    var response = await NewContacts().PostContacts(customer.Cliente_id.ToString(), listContacts);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return false;
                    }
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseContact, Languages.Accept);
                    // Not awaited, so the reload finishes after Save has already returned true.
                    GetContacts();
                    return true;
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return false;
            }
        }

        /// <summary>
        /// Sends the receipt stored under "getDocument" or the quote under "dataDocument" to every
        /// contact, in the format chosen in the settings.
        /// </summary>
        async void ResendDocument()
        {
            try
            {
                string emails = string.Join(";", Contacts.Select(c => c.email));
                using (UserDialogs.Instance.Loading(Languages.Sending, null, null, true, MaskType.Black))
                {
                    string token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    // Any value other than the four named kinds, including a missing key, falls to
                    // the proforma branch.
                    string kind = CrossSecureStorage.Current.GetValue("resendDocument");
                    byte[] response;
                    // Invoices and tickets, and credit and debit notes, from the detail popup (DetailDocumentVM).
                    if (kind == "Factura" || kind == "Tiquete")
                    {
                        var sale = JsonConvert.DeserializeObject<Factura>(CrossSecureStorage.Current.GetValue("dataDocument"));
                        var invoice = new Factura { Cia_id = long.Parse(Cia_id), Token = token };
                        // "Factura" uses the invoice format key, and "Tiquete" uses the ticket
                        // key.
                        response = await invoice.GetReportPDFFormat(emails, sale.FacturaId, kind == "Factura" ? Format("SelectedFormatInvoice", "ReporteFactura2") : Format("SelectedFormatTicket", "ReporteTiquetePos"), sale.Serie_id, sale.Sucursal_id, sale.Terminal_id, true);
                    }
                    else if (kind == "Nota Credito" || kind == "Nota Debito")
                    {
                        var note = JsonConvert.DeserializeObject<Document>(CrossSecureStorage.Current.GetValue("dataDocument"));
                        var document = new Document { Cia_id = long.Parse(Cia_id), Token = token };
                        response = await document.GetReportPDFFormat(emails, note.documentoId, kind == "Nota Credito" ? Format("SelectedFormatCreditNote", "ReporteNotaCredito2") : Format("SelectedFormatDebitNote", "ReporteNotaDebito2"), note.Serie_id, note.Sucursal_id, note.Terminal_id, note.Tipo, true);
                    }
                    else if (kind == "Recibo")
                    {
                        var receipt = JsonConvert.DeserializeObject<Document>(CrossSecureStorage.Current.GetValue("getDocument"));
                        var document = new Document { Cia_id = long.Parse(Cia_id), Token = token };
                        // Receipts pass the fixed type "RC", where notes pass their own Tipo.
                        response = await document.GetReportPDFFormat(emails, receipt.documentoId, Format("SelectedFormatReceipt", "ReporteRecibo2"), receipt.Serie_id, receipt.Sucursal_id, receipt.Terminal_id, "RC", true);
                    }
                    else
                    {
                        var quote = JsonConvert.DeserializeObject<Proforma>(CrossSecureStorage.Current.GetValue("dataDocument"));
                        var proforma = new Proforma { Cia_id = long.Parse(Cia_id), Token = token };
                        response = await proforma.GetReportPDFormat(emails, Format("SelectedFormatProforma", "ReporteProforma2"), quote.proformaEncabezado_id);
                    }
                    // A null or zero-length reply counts as a failure, and the popup stays open.
                    if (response == null || response.Length == 0)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorResendMessage, Languages.Accept);
                        return;
                    }
                }
                // The popup is closed only after a successful send.
                await Application.Current.MainPage.Navigation.PopPopupAsync();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorResendMessage, Languages.Accept);
            }
        }

        static string Format(string key, string fallback)
        {
            // A missing or empty stored format gives the fallback report name; for example, with
            // nothing saved under "SelectedFormatReceipt" the result is "ReporteRecibo2".
            string format = CrossSecureStorage.Current.GetValue(key);
            return string.IsNullOrEmpty(format) ? fallback : format;
        }

        Contactos NewContacts()
        {
            // long.Parse throws on a non-numeric Cia_id. The calls made here sit inside try blocks
            // that catch it.
            return new Contactos { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
