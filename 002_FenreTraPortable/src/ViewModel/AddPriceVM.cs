/*
 * Backs the popup for adding or editing a named price. The parameterless constructor prepares a
 * new price, the Prices constructor prepares an edit of that price, and boleano records which mode
 * applies. SavePrice validates Name, fills a ModeloPrecios and sends a list of the company id
 * followed by that model. The edit branch calls PostEditPrice and the new branch calls
 * PostNewPrice, each on a Prices instance carrying the company id and token. After the success
 * alert it closes the popup through Rg.Plugins.Popup. IsEnabled is cleared while the request runs
 * and restored on every failure path.
 */
using FenreTra.Portable.Views;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Plugin.SecureStorage;
using Acr.UserDialogs;
using FenreTra.Portable.Models;
using FenreTra.Portable.Helpers;
using Rg.Plugins.Popup.Extensions;

namespace FenreTra.Portable.ViewModel
{
    public class AddPriceVM : INotifyPropertyChanged
    {
        public string Cia_id { get; set; }
        private Prices parameterPrices;
        /// <summary>
        /// Only the edit constructor sets this to true, and it alone picks the branch in SavePrice.
        /// </summary>
        public bool boleano { get; set; }
        public Prices DataPrices
        {
            get { return parameterPrices; }
            set
            {
                parameterPrices = value;
                OnPropertyChanged("DataPrices");
            }
        }
        /// <summary>
        /// A public field: assigning it directly changes IsEnabled without notifying bindings.
        /// </summary>
        public bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public string name { get; set; }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string title { get; set; }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public Command savePriceCommand { get; set; }

        public AddPriceVM()
        {
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            // Constructors write backing fields directly; no bindings exist yet to notify.
            title = Languages.AddPrice;
            boleano = false;
            isEnabled = true;
            savePriceCommand = new Command(SavePrice);
        }

        /// <summary>
        /// prices must be non-null because its nombre is read straight away. The instance is kept
        /// as DataPrices so SavePrice can reuse its precio_id and moneda_id.
        /// </summary>
        public AddPriceVM(Prices prices)
        {
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            title = Languages.EditPrice;
            parameterPrices = prices;
            name = prices.nombre;
            boleano = true;
            isEnabled = true;
            savePriceCommand = new Command(SavePrice);
        }
        private async void SavePrice()
        {
            try
            {
                var isValid = await ValidateDatatoSave();

                if (!isValid)
                    return;
                using (UserDialogs.Instance.Loading(Languages.Save))
                {
                    IsEnabled = false;
                    ModeloPrecios nPrecios = new ModeloPrecios();
                    List<Object> ListJsonNewCustomer = new List<Object>();
                    // When editing, only the name comes from the form; the price id and currency
                    // are copied from the original price.
                    if (boleano == true)
                    {
                        nPrecios.precio_id = DataPrices.precio_id;
                        nPrecios.nombre = Name;
                        nPrecios.moneda_id = DataPrices.moneda_id;
                        ListJsonNewCustomer.Add(Cia_id);
                        ListJsonNewCustomer.Add(nPrecios);
                        Prices price = new Prices
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };
                        // The Prices instance here carries only the company id and token for the
                        // request; it is not the price being edited.
                        var response = await price.PostEditPrice(ListJsonNewCustomer);
                        if (!response.Ok)
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            IsEnabled = true;
                            return;
                        }
                        IsEnabled = true;
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseEditPrice, Languages.Accept);
                        // On failure the popup stays open with IsEnabled restored, so the user can
                        // retry.
                        await Application.Current.MainPage.Navigation.PopPopupAsync();
                    }                    
                    else
                    {
                        // A price id of 0 marks a new price, and its currency comes from the
                        // "cMonId" value in secure storage rather than from the form.
                        nPrecios.precio_id = 0;
                        nPrecios.nombre = Name;
                        nPrecios.moneda_id = CrossSecureStorage.Current.GetValue("cMonId");
                        ListJsonNewCustomer.Add(Cia_id);
                        ListJsonNewCustomer.Add(nPrecios);                      
                        Prices price = new Prices
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };
                        // A non-numeric "ciaFCL" value makes long.Parse throw above this call,
                        // which lands in the catch below.
                        var response = await price.PostNewPrice(ListJsonNewCustomer);
                        if (!response.Ok)
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            IsEnabled = true;
                            return;
                        }
                        IsEnabled = true;
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseNewPrice, Languages.Accept);
                        await Application.Current.MainPage.Navigation.PopPopupAsync();
                    }
                }
            }
            catch (Exception)
            {
                // Every exception inside the try, including parse errors and failed requests, ends
                // here with a generic alert.
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                IsEnabled = true;
                return;
            }

        }
        private async Task<bool> ValidateDatatoSave()
        {
            // Only null or empty blocks the save; a name of spaces is accepted.
            if (string.IsNullOrEmpty(Name))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorName, Languages.Accept);
                return false;
            }
            return true;
        }
        #region EVENTOS

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion

    }
}
