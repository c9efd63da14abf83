/*
 * Shows a receipt form for the credit invoice and customer left in secure storage, and posts a
 * payment against that invoice. The constructor reads the invoice, customer, exchange rate and
 * balance from storage. It then starts an unawaited load of the currency and payment-method lists.
 * SaveReceipt checks the typed amount against zero and the stored balance before calling the
 * server. On success it returns to the root page. Change notices are raised only by the properties
 * that have backing fields; the auto-properties raise none.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// A payment against the balance of the credit invoice found by CrearNotaCreditoVM
    /// ("getDocument", "balance", customer and currency keys), in the invoice's currency.
    /// </summary>
    public class CreateReceiptVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The invoice being paid: its FacturaId is both the number shown and the target of the
        /// payment.
        /// </summary>
        readonly Factura invoice;

        public string Title { get; set; } = Languages.Receipt;
        public string TitleObservation { get; set; } = Languages.Observation;
        public string nameCustomer { get; set; }
        public string InvoiceNumber { get; set; }
        /// <summary>
        /// Fixed to the day the form is built, in year-month-day form.
        /// </summary>
        public string Date { get; set; } = DateTime.Now.ToString("yyyy-MM-dd");
        public string typeChange { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string observation { get; set; }
        public Keyboard KeyboardType { get; set; } = Keyboard.Numeric;
        /// <summary>
        /// Taken from the credit-note editor's list, so both forms offer the same identification
        /// types.
        /// </summary>
        public ObservableCollection<TipoId> ListTypeId { get; set; } = CrearNotaCreditoVM.TypesId();
        public decimal balance { get; set; }

        /// <summary>
        /// The limit is 12 until a type is chosen; each change of SelectTypeId resets it.
        /// </summary>
        int maxLengthId = 12;
        public int MaxLengthId
        {
            get => maxLengthId;
            set
            {
                maxLengthId = value;
                OnPropertyChanged("MaxLengthId");
            }
        }

        TipoId selectTypeId;
        /// <summary>
        /// Físicas have 9 digits, DIMEX 11 or 12, the others 10.
        /// </summary>
        public TipoId SelectTypeId
        {
            get => selectTypeId;
            set
            {
                selectTypeId = value;
                OnPropertyChanged("SelectTypeId");
                // For example, "01" gives 9 and "03" gives 12, while "02", any other id or a null
                // type all fall through to 10.
                MaxLengthId = value?.id == "01" ? 9 : value?.id == "03" ? 12 : 10;
            }
        }

        ObservableCollection<Moneda> listCoins;
        public ObservableCollection<Moneda> ListCoins
        {
            get => listCoins;
            set
            {
                listCoins = value;
                OnPropertyChanged("ListCoins");
            }
        }

        Moneda selectedCoin;
        public Moneda SelectedCoin
        {
            get => selectedCoin;
            set
            {
                selectedCoin = value;
                OnPropertyChanged("SelectedCoin");
            }
        }

        ObservableCollection<FormaDePago> methodPayment;
        public ObservableCollection<FormaDePago> MethodPayment
        {
            get => methodPayment;
            set
            {
                methodPayment = value;
                OnPropertyChanged("MethodPayment");
            }
        }

        FormaDePago selectedMethodPayment;
        public FormaDePago SelectedMethodPayment
        {
            get => selectedMethodPayment;
            set
            {
                selectedMethodPayment = value;
                OnPropertyChanged("SelectedMethodPayment");
            }
        }

        decimal TotalDocument;
        public decimal totalDocument
        {
            get => TotalDocument;
            set
            {
                TotalDocument = value;
                OnPropertyChanged("totalDocument");
            }
        }

        public Command cancelCommand { get; set; }
        public Command saveDocumentCommand { get; set; }

        public CreateReceiptVM()
        {
            // Precondition: "getDocument" and "datosCliente" must hold valid JSON, because the
            // fields below are read from the invoice and customer without checks.
            invoice = JsonConvert.DeserializeObject<Factura>(CrossSecureStorage.Current.GetValue("getDocument"));
            Cliente customer = JsonConvert.DeserializeObject<Cliente>(CrossSecureStorage.Current.GetValue("datosCliente"));
            nameCustomer = CrossSecureStorage.Current.GetValue("clienteNombre");
            Name = customer.nombre;
            Email = customer.email;
            Id = customer.identificacion;
            // The stored type may lack its leading zero, so it is padded to two digits before
            // matching, for example "1" becomes "01". No match leaves SelectTypeId null and the
            // limit at 10.
            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == customer.identificacionTipo?.PadLeft(2, '0'));
            InvoiceNumber = invoice.FacturaId.ToString();
            typeChange = CrossSecureStorage.Current.GetValue("tipoCambio");
            // Convert.ToDecimal reads the text in the current culture. A missing key gives 0, and
            // then every amount fails the balance check.
            balance = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("balance"));
            cancelCommand = new Command(async () => await Application.Current.MainPage.Navigation.PopAsync());
            saveDocumentCommand = new Command(SaveReceipt);
            // Not awaited: the lists load after the constructor returns, and a failure only shows
            // the loading error.
            GetLists();
        }

        async void GetLists()
        {
            try
            {
                long cia = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                string token = CrossSecureStorage.Current.GetValue("tokenFCL");
                ListCoins = new ObservableCollection<Moneda>(await new Moneda { Cia_id = cia, Token = token }.GetCoins());
                // Reselects the currency stored under "selectedCoin". If that currency is absent
                // from the list, SelectedCoin stays null.
                SelectedCoin = ListCoins.FirstOrDefault(c => c.moneda_id == CrossSecureStorage.Current.GetValue("selectedCoin"));
                MethodPayment = new ObservableCollection<FormaDePago>(await new FormaDePago { Cia_id = cia, Token = token }.GetFormaDePago());
                // The first method becomes the default. An empty list leaves it null, and the post
                // then sends a null method id.
                SelectedMethodPayment = MethodPayment.FirstOrDefault();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorLoadingData, Languages.Accept);
            }
        }

        /// <summary>
        /// Registers the amount typed, which must be above zero and within the balance, then goes back to the list.
        /// </summary>
        async void SaveReceipt()
        {
            // With a balance of 100, for example, 0 or -5 is refused here, 150 is refused below,
            // and 100 is accepted.
            if (totalDocument <= 0)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorBalance, Languages.Accept);
                return;
            }
            if (totalDocument > balance)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorBalanceReceipt, Languages.Accept);
                return;
            }
            try
            {
                Reply<Document> res;
                using (UserDialogs.Instance.Loading(Languages.Create))
                {
                    Document documentSL = new Document { Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                    // Only the invoice id, the amount, the method id and the observation are sent;
                    // a null observation is sent as empty text.
                    res = await documentSL.PostReceipt(invoice.FacturaId, totalDocument, SelectedMethodPayment?.formaPago_id, observation ?? "");
                }
                if (!res.Ok)
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, res.Msg, Languages.Accept);
                    return;
                }
                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseNewReceipt, Languages.Accept);
                // Every page above the root is closed, not only this form.
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
