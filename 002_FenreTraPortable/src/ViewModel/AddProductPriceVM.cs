/*
 * Lets the user add a price to a product or edit an existing price, then posts it to the server.
 * The constructor that runs decides the mode: the one taking a product sets boleano to false
 * (add), and the one taking a price sets it to true (edit). SaveProductPrice branches on that
 * flag. Price is bound as text. SaveProductPrice first awaits ValidateDatatoSave, then builds a
 * two-item list of the company id read from secure storage and a ModeloProductosPrecios, and sends
 * it with the stored token.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    public class AddProductPriceVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Company id, read as text from secure storage under "ciaFCL". It is sent as-is as the
        /// first list item and parsed to long for the request object, so a missing or non-numeric
        /// value throws inside SaveProductPrice and ends in the generic error alert.
        /// </summary>
        public string Cia_id { get; set; }
        private Producto parameterProduct;
        public Producto DataProduct
        {
            get { return parameterProduct; }
            set {
                parameterProduct = value;
                OnPropertyChanged("DataProduct");
            }
        }

        private Prices parameterProductPrice;

        public Prices DataProductPrice
        {
            get { return parameterProductPrice; }
            set {
                parameterProductPrice = value;
                OnPropertyChanged("DataProductPrice");
            }
        }
        public long precio_id { get; set; }
        public string price { get; set; }
        public string Price {
            get { return price; }
            set {
                price = value;
                OnPropertyChanged("Price");
                if (Price == "." || Price == "," || Price == "-")
                {
                    Price = string.Empty;
                }
            }
        }

        public string name { get; set; }
        public string Name {
            get { return name; }
            set {
                name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// True in edit mode and false in add mode; it chooses between the update and add requests
        /// in SaveProductPrice.
        /// </summary>
        public bool boleano { get; set; }
        public bool isEnabled;
        public bool IsEnabled {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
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

        public Command saveProductPriceCommand { get; set; }

        /// <summary>
        /// Add mode starts the price at "0" and takes the display name from the product. Fields are
        /// assigned directly, so no change notifications are raised here.
        /// </summary>
        public AddProductPriceVM(Producto producto, long precio_id)
        {
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            title = Languages.AddProduct;
            boleano = false;
            isEnabled = true;
            parameterProduct = producto;
            this.precio_id = precio_id;
            price = "0";
            name = producto.nombre;
            saveProductPriceCommand = new Command(SaveProductPrice);
        }

        /// <summary>
        /// Edit mode pre-fills Price with the existing amount as text formatted by the current
        /// culture, which is the same culture Convert.ToDecimal uses to parse it back.
        /// </summary>
        public AddProductPriceVM(Prices price)
        {
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            title = Languages.EditProduct;
            parameterProductPrice = price;
            this.price = price.precio.ToString();
            name = price.nombre;
            boleano = true;
            isEnabled = true;
            saveProductPriceCommand = new Command(SaveProductPrice);
        }
        /// <summary>
        /// The whole body is wrapped in try because the method is async void and bound to a
        /// command, so the caller cannot observe an escaping exception. Any failure, including
        /// parse errors thrown during validation, shows the generic error and re-enables the view.
        /// </summary>
        private async void SaveProductPrice()
        {
            try
            {
                bool isValid = await ValidateDatatoSave();
                if (!isValid)
                {
                    return;
                }
                using (UserDialogs.Instance.Loading(Languages.Save))
                {
                    IsEnabled = false;
                    var nProductPrecio = new ModeloProductosPrecios();
                    List<Object> ListJsonNewCustomer = new List<object>();
                    if (boleano)
                    {
                        // Editing keeps the existing precio_id and producto_id from the price
                        // being edited; only the amount changes.
                        nProductPrecio.precio_id = DataProductPrice.precio_id;
                        nProductPrecio.precio = Convert.ToDecimal(Price);
                        nProductPrecio.producto_id = DataProductPrice.producto_id;
                        ListJsonNewCustomer.Add(Cia_id);
                        ListJsonNewCustomer.Add(nProductPrecio);
                        var price = new Prices()
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
                        };

                        var response = await price.PostUpdateProductPrice<List<object>>(ListJsonNewCustomer);
                        if (!response.Ok)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            IsEnabled = true;
                            return;
                        }
                        IsEnabled = true;
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseEditPrice, Languages.Accept);
                        await App.Current.MainPage.Navigation.PopAsync();

                    }
                    else
                    {
                        // Adding uses the precio_id given to the constructor and the product's
                        // text producto_id, which Int64.Parse throws on if it is not numeric.
                        nProductPrecio.precio_id = precio_id;
                        nProductPrecio.precio = Convert.ToDecimal(Price);
                        nProductPrecio.producto_id = Int64.Parse(DataProduct.producto_id);
                        ListJsonNewCustomer.Add(Cia_id);
                        ListJsonNewCustomer.Add(nProductPrecio);
                        var price = new Prices()
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
                        };

                        var response = await price.PostAddProductPrice<List<object>>(ListJsonNewCustomer);
                        if (!response.Ok)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            IsEnabled = true;
                            return;
                        }
                        IsEnabled = true;
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseNewPrice, Languages.Accept);
                        await App.Current.MainPage.Navigation.PopAsync();
                        // The add branch pops two pages off the navigation stack, while the edit
                        // branch pops one.
                        await App.Current.MainPage.Navigation.PopAsync();
                    }

                }

            }
            catch (Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                IsEnabled = true;
                return;
            }
        }

        private async System.Threading.Tasks.Task<bool> ValidateDatatoSave()
        {
            if (string.IsNullOrEmpty(Price))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPrice, Languages.Accept);
                return false;
            }
            if (Convert.ToDouble(Price) < 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPriceNegative, Languages.Accept);
                return false;
            }
            return true;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
