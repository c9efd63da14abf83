using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// PricesVM
    /// </summary>
    public class PricesVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PricesVM"/> class.
        /// </summary>
        public PricesVM()
        {
            // The company id is read once, as a string. Every request below runs it through
            // long.Parse, so a missing or non-numeric value makes those calls fail.
            // GetPricesPaging then returns an empty list, and DeletePrice shows the error alert.
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
        }
        #region Atributos y Propiedades
        /// <summary>
        /// The isEnabled
        /// </summary>
        public bool isEnabled;
        /// <summary>
        /// The prices
        /// </summary>
        private ObservableCollection<Prices> prices = null;
        /// <summary>
        /// The records
        /// </summary>
        private decimal records = 0;

        /// <summary>
        /// Gets or sets the prices.
        /// </summary>
        /// <value>
        /// The prices.
        /// </value>
        public ObservableCollection<Prices> Prices
        {
            get
            {
                return prices;
            }
            set
            {
                prices = value;
                OnPropertyChanged("Prices");
            }
        }
        /// <summary>
        /// Gets or sets the cia identifier.
        /// </summary>
        /// <value>
        /// The cia identifier.
        /// </value>
        public string Cia_id { get; set; }
        /// <summary>
        /// Gets or sets the records.
        /// </summary>
        /// <value>
        /// The records.
        /// </value>
        public decimal Records
        {
            get
            {
                return records;
            }
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PricesVM"/> is IsEnabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if IsEnabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// the PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="name">The name.</param>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>  
        /// To Go to Price Page.  
        /// </summary>  
        public async void GotoProductsPrice(Prices price)
        {
            // This method is async void, so the caller cannot await or catch a failure in building
            // or pushing the page.
            ProductsPricePage addPricePage = new ProductsPricePage(price);
            await Application.Current.MainPage.Navigation.PushAsync(addPricePage);
        }

        /// <summary>
        /// To Get Price List.
        /// </summary>
        /// <param name="busqueda">The busqueda.</param>
        /// <param name="cantidad">The cantidad.</param>
        /// <param name="indice">The indice.</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Prices>> GetPricesPaging(string busqueda = "", int cantidad = 5, int indice = 0)
        {
            try
            {
                var price = new Prices()
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                // busqueda, cantidad and indice go to the server unchanged. This method does no
                // paging or filtering of its own.
                var res = await price.GetListPrices(busqueda, cantidad, indice);
                var temporalList = res.Obj;
                var countButtonId = 0;
                // buttonID numbers the rows of this page 0, 1, 2 and so on, in the order the
                // server returned them. A page of 5 rows gets IDs 0 to 4, and numbering starts
                // again at 0 on every load.
                foreach (var button in temporalList)
                {
                    button.buttonID = countButtonId++;
                }
                Prices = new ObservableCollection<Prices>(temporalList);
                // Records takes the server's Total, which can be larger than the number of rows on
                // this page.
                Records = res.Total;
                return Prices;
            }
            catch (Exception)
            {
                // Any failure (parse, network or a null Obj) yields a fresh empty collection.
                // Prices and Records are not reassigned, so the bound view keeps its last data.
                return new ObservableCollection<Prices>();
            }
        }

        /// <summary>  
        /// To Delete Price with Id.  
        /// </summary>  
        /// <param name="priceDelete">The price Id to be delete</param>  
        /// <returns></returns>  
        public async Task<bool> DeletePrice(Prices priceDelete)
        {
            try
            {
                // The user must confirm first. Declining returns false without any server call.
                bool answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.EliminatePrice + " " + priceDelete.nombre + "?", Languages.Yes, Languages.No);
                if (!answer)
                {
                    return false;
                }
                // Disposing the loading dialog at the end of the block closes it on every return
                // inside. If an exception is thrown, it closes before the catch shows its alert.
                using (UserDialogs.Instance.Loading(Languages.Eliminate, null, null, true, MaskType.Black))
                {
                    // IsEnabled stays false only while the request runs. Every exit path (failed
                    // response, success or exception) sets it back to true.
                    IsEnabled = false;
                    var price = new Prices()
                    {
                        Cia_id = long.Parse(Cia_id),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };
                    // Only precio_id is taken from the row being deleted. The new Prices instance
                    // just carries the company and token for the call.
                    var response = await price.DeletePrice(priceDelete.precio_id);
                    if (!response.Ok)
                    {
                        IsEnabled = true;
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return false;
                    }
                    IsEnabled = true;
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseEliminatePrice, Languages.Accept);
                    return true;
                }
            }
            catch (Exception)
            {
                IsEnabled = true;
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return false;
            }
        }
        #endregion
    }
}
