/*
 * Holds one receipt and exposes four commands that download, resend, cancel or print it from a
 * detail popup. Each action except print reads the company id and token from secure storage into a
 * fresh service object, then calls it with the receipt's document, series, branch and terminal
 * ids. Several secure-storage keys act as shared state that other code can read. Print, a
 * successful download and a confirmed cancel close the current popup before navigating on.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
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
    public class DetailReceiptVM : INotifyPropertyChanged
    {
        #region Implementación INotifyPropertyChanged

        private Models.Document receipt;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged;
        /// the constructor writes the field directly, so construction raises no event.
        /// </summary>
        public Models.Document Receipt
        {
            get { return receipt; }
            set
            {
                receipt = value;
                
                OnPropertyChanged("Receipt");
            }
        }

        /// <summary>
        /// Each command wraps an async void method, so every method has to handle its own failures.
        /// </summary>
        public Command donwloadCommand { get; set; }
        public Command resendCommand { get; set; }
        public Command cancelCommand { get; set; }
        public Command printCommand { get; set; }
        #endregion
        public DetailReceiptVM(Models.Document document)
        {
            this.receipt = document;
            donwloadCommand = new Command(DonwloadReceipt);
            resendCommand = new Command(ResendReceipt);
            cancelCommand = new Command(CancelReceipt);
            printCommand = new Command(PrintReceipt);

            // Writing "Recibo" here means the key is already set by the time PrintReceipt opens
            // PrintPage with a null argument.
            CrossSecureStorage.Current.SetValue("nameDocumentPrint", "Recibo");

        }
        private async void PrintReceipt()
        {
           
            // The detail popup is popped first, so the print popup replaces it instead of stacking
            // on top of it.
            await Application.Current.MainPage.Navigation.PopPopupAsync();
            await Application.Current.MainPage.Navigation.PushPopupAsync(new PrintPage(null));
           
        }
        public async void ResendReceipt()
        {
            try
            {
                Cliente customerSL = new Cliente();

                // Int64.Parse throws if the stored company id is missing or not numeric; the catch
                // below turns that into the generic error alert.
                customerSL.Cia_id = Int64.Parse(CrossSecureStorage.Current.GetValue("ciaFCL", null));
                customerSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL", null);

                // Both keys are written before the customer lookup, so they stay set even when the
                // lookup fails.
                CrossSecureStorage.Current.SetValue("resendDocument", "Recibo");
                CrossSecureStorage.Current.SetValue("getDocument", JsonConvert.SerializeObject(Receipt));

                // The customer is fetched by the receipt's cliente_id, and the contacts popup
                // opens for that customer.
                var Customer = await customerSL.GetOne(Receipt.cliente_id);

                ContactosCliente contactscustomerPage = new ContactosCliente(Customer, Languages.ResendReceipt);

                await Application.Current.MainPage.Navigation.PushPopupAsync(contactscustomerPage);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }
        public async void DonwloadReceipt()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Ejecuting))
                {
                    // With no saved format (null or empty), the default report name is used
                    // instead.
                    string format = CrossSecureStorage.Current.GetValue("SelectedFormatReceipt", null);
                    if (String.IsNullOrEmpty(format))
                    {
                        format = "ReporteRecibo2";
                    }
                    Models.Document documentSL = new Models.Document();
                    documentSL.Cia_id = Int64.Parse(CrossSecureStorage.Current.GetValue("ciaFCL", null));
                    documentSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL", null);

                    // The empty first argument, the "RC" type and false are passed as they stand,
                    // together with the receipt's identifiers.
                    byte[] response = await documentSL.GetReportPDFFormat("", Receipt.documentoId, format, Receipt.Serie_id, Receipt.Sucursal_id, Receipt.Terminal_id, "RC", false);
                    // A null result shows the PDF error and leaves the popup open.
                    if (response == null)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessagePdf, Languages.Accept);
                    }
                    else
                    {
                        // A new GUID name keeps repeated downloads from overwriting each other.
                        string name = System.Guid.NewGuid().ToString() +".pdf";


                        string file = DependencyService.Get<IFiles>().DownloadPdfFile(response, name);

                        // The saved path is stored under "filePDF" and also shown to the user in
                        // the alert below.
                        CrossSecureStorage.Current.SetValue("filePDF", file);

                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseDownloadDocumentPDF + file, Languages.Accept);


                        await Application.Current.MainPage.Navigation.PopPopupAsync();

                        // The viewer receives the downloaded bytes directly, not the saved file.
                        await Application.Current.MainPage.Navigation.PushAsync(new PdfViewerPage(response));
                    }
                   

                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessagePdf, Languages.Accept);
                return;
            }
        }
        public async void CancelReceipt()
        {
            try
            {
                // The prompt includes the document id, and nothing is sent unless the user picks
                // Yes.
                bool answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.DesactivateReceipt + Receipt.documentoId + "?",
                                                                              Languages.Yes, Languages.Cancel);

                if (answer)
                {
                    using (UserDialogs.Instance.Loading(Languages.Ejecuting))
                    {
                        Models.Document documentSL = new Models.Document();
                        documentSL.Cia_id = Int64.Parse(CrossSecureStorage.Current.GetValue("ciaFCL", null));
                        documentSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL", null);

                        Models.Reply<String> response = await documentSL.AnularRecibo(Receipt.documentoId, Receipt.Serie_id, Receipt.Sucursal_id, Receipt.Terminal_id);
                        // On failure the early return leaves the using block, which disposes the
                        // loading dialog; the popup stays open.
                        if (response.Ok==false)
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            return;
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseCancelReceipt, Languages.Accept);
                        }
                    }
                    // This runs only after a successful reply and after the loading dialog has
                    // closed.
                    await Application.Current.MainPage.Navigation.PopPopupAsync();
                    CrossSecureStorage.Current.SetValue("namePage", "Recibos");
                    // Setting "namePage" first and then replacing MainPage with a new
                    // NavigationPage discards the whole back stack.
                    Application.Current.MainPage = new NavigationPage(new HamburgerMenu());
                }
            }
            catch (Exception)
            {
            }
        }
        // Create the PropertyChanged event to comply with the INotifyPropertyChanged interface:
        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event:

        private void OnPropertyChanged(string name)
        {
            // The null-conditional skips the call when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
