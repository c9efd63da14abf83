/*
 * Extends the credit-note editor so that the user picks the customer, the lines and the currency
 * directly. The constructor calls the base Start with null and then loads the currency list. That
 * load selects CRC, or else the first currency, and so runs the SelectedCoin setter. The setter
 * stores the choice and, for any currency other than CRC, fetches the BCCR rate. The typeChange
 * setter keeps typeChangeCalculate and the "tipoCambio" key in step with each valid rate. After
 * each refresh, the currency picker is locked while the note has lines.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// The special credit note (CreateCreditNoteSpecialPage): it refers to a document outside the
    /// system ("TipoDocumento" "99"), so its customer, currency and lines are chosen here.
    /// </summary>
    public class CreateCreditNoteSpecialVM : CrearNotaCreditoVM
    {
        public Command selectCustomersCommand { get; set; }
        public Command selectProductsCommand { get; set; }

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
        /// <summary>
        /// A currency other than CRC takes the published dollar rate, which can be edited.
        /// </summary>
        public Moneda SelectedCoin
        {
            get => selectedCoin;
            set
            {
                selectedCoin = value;
                OnPropertyChanged("SelectedCoin");
                if (value == null)
                {
                    return;
                }
                // The choice is stored as the raw moneda_id; the receipt form reads it back from
                // "selectedCoin" to preselect the same currency.
                CrossSecureStorage.Current.SetValue("selectedCoin", value.moneda_id);
                IsTypeChange = value.moneda_id != "CRC";
                if (IsTypeChange)
                {
                    // The rate arrives asynchronously. Until it does, typeChange and
                    // typeChangeCalculate keep their previous values.
                    GetTypeChange();
                }
                else
                {
                    // CRC is forced to a rate of 1, which goes through the setter below and so
                    // also updates typeChangeCalculate and "tipoCambio".
                    typeChange = "1";
                }
            }
        }

        string TypeChange;
        /// <summary>
        /// Stored as "tipoCambio", which the line editor divides USD amounts by.
        /// </summary>
        public string typeChange
        {
            get => TypeChange;
            set
            {
                TypeChange = value;
                OnPropertyChanged("typeChange");
                // Only a positive number replaces the calculation rate and the stored key. A text
                // such as "0", "" or "abc" changes only the displayed value, and the last valid
                // rate stays in force for calculations.
                if (decimal.TryParse(value, out decimal rate) && rate > 0)
                {
                    typeChangeCalculate = rate;
                    CrossSecureStorage.Current.SetValue("tipoCambio", value);
                }
            }
        }

        bool isTypeChange;
        public bool IsTypeChange
        {
            get => isTypeChange;
            set
            {
                isTypeChange = value;
                OnPropertyChanged("IsTypeChange");
            }
        }

        bool isCoinEnabled = true;
        public bool IsCoinEnabled
        {
            get => isCoinEnabled;
            set
            {
                isCoinEnabled = value;
                OnPropertyChanged("IsCoinEnabled");
            }
        }

        public CreateCreditNoteSpecialVM() : base(Languages.CreditNote, "NC")
        {
            selectCustomersCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new DocumentAddCustomerPage()));
            selectProductsCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new DocumentAddProductPage()));
            // GetCoins is not awaited, so the constructor returns before the list arrives and the
            // default currency is set later.
            Start(null);
            GetCoins();
        }

        async void GetCoins()
        {
            try
            {
                ListCoins = new ObservableCollection<Moneda>(await new Moneda { Token = CrossSecureStorage.Current.GetValue("tokenFCL") }.GetCoins());
                // CRC is preferred, and the first currency is used if CRC is missing. An empty
                // list leaves SelectedCoin null, and the setter returns before storing anything.
                SelectedCoin = ListCoins.FirstOrDefault(c => c.moneda_id == "CRC") ?? ListCoins.FirstOrDefault();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorLoadingData, Languages.Accept);
            }
        }

        async void GetTypeChange()
        {
            try
            {
                Moneda coin = new Moneda { Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                var res = await coin.GetExchangeRateBCCR();
                // The server's rate is parsed with the invariant culture and rewritten in the
                // current culture, which is the format the setter's TryParse reads. A missing or
                // unreadable rate throws and shows the exchange-rate error.
                typeChange = decimal.Parse(res.Obj, CultureInfo.InvariantCulture).ToString();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorTypeChange, Languages.Accept);
            }
        }

        /// <summary>
        /// Once the note has lines their amounts are in its currency, so the currency is locked.
        /// </summary>
        protected override void ExecuteRefreshCommand()
        {
            base.ExecuteRefreshCommand();
            // The base refresh runs first. The picker is enabled only while listproducts is empty.
            IsCoinEnabled = listproducts.Count == 0;
        }
    }
}
