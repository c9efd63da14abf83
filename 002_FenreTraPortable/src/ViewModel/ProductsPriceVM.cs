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
    /// ProductsPriceVM
    /// </summary>
    public class ProductsPriceVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The parameter data
        /// </summary>
        Prices parameterPrices;
        /// <summary>
        /// Gets or sets the cia identifier.
        /// </summary>
        /// <value>
        /// The cia identifier.
        /// </value>
        public string Cia_id { get; set; }
        /// <summary>
        /// Gets or sets the list product.
        /// </summary>
        /// <value>
        /// The list product.
        /// </value>
        public List<Prices> ListProduct { get; set; }
        /// <summary>
        /// Gets or sets the data prices.
        /// </summary>
        /// <value>
        /// The data prices.
        /// </value>
        public Prices DataPrices
        {
            get
            {
                return parameterPrices;
            }
            set
            {
                parameterPrices = value;
                OnPropertyChanged("DataPrices");
            }
        }
        /// <summary>
        /// The products price
        /// </summary>
        private ObservableCollection<Prices> productsPrice = null;
        /// <summary>
        /// Gets or sets the list products price.
        /// </summary>
        /// <value>
        /// The list products price.
        /// </value>
        public ObservableCollection<Prices> ProductsPrice
        {
            get
            {
                return productsPrice;
            }
            set
            {
                productsPrice = value;
                OnPropertyChanged("ProductsPrice");
            }
        }
        /// <summary>
        /// The title
        /// </summary>
        public string title;
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }
        /// <summary>
        /// The records
        /// </summary>
        private decimal records = 0;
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
        /// The is data
        /// </summary>
        public bool isData = true;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is data.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is data; otherwise, <c>false</c>.
        /// </value>
        public bool IsData
        {
            get
            {
                return isData;
            }
            set
            {
                isData = value;
                OnPropertyChanged("IsData");
            }
        }
        /// <summary>
        /// The height
        /// </summary>
        private int height = 110;
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                OnPropertyChanged("Height");
            }
        }
        /// <summary>
        /// Gets or sets the add product command.
        /// </summary>
        /// <value>
        /// The add product command.
        /// </value>
        public Command addProductCommand { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductsPriceVM"/> class.
        /// </summary>
        /// <param name="price">The price.</param>
        public ProductsPriceVM(Prices price)
        {
            // The company id is kept as a string and parsed with long.Parse in each request. A
            // missing or non-numeric value makes those requests fail.
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            parameterPrices = price;
            // The title is written through the field, so no PropertyChanged is raised. A null
            // price throws here on price.nombre.
            title = Languages.ListProductsPrice + "  " + price.nombre;
            addProductCommand = new Command(GotoAddProductPrice);
        }
        /// <summary>  
        /// Go to Add Product Price Page.  
        /// </summary>
        private async void GotoAddProductPrice()
        {
            // The add page receives the price list id and ListProduct. ListProduct is null until
            // GetProductsPricesPaging succeeds, and afterwards holds only the last page loaded.
            ListProductPricePage listProductPricePage = new ListProductPricePage(DataPrices.precio_id, ListProduct);
            await Application.Current.MainPage.Navigation.PushAsync(listProductPricePage);
        }

        /// <summary>  
        /// To Go to Edit Product Price Page.  
        /// </summary>  
        public async void GotoEditProductPrice(Prices price)
        {
            // The edit page gets this product row, with null and 0L for its other two arguments.
            AddProductPricePage addProductPricePage = new AddProductPricePage(price, null, 0L);
            await Application.Current.MainPage.Navigation.PushAsync(addProductPricePage);
        }

        /// <summary>
        /// To Get Products price List.
        /// </summary>
        /// <param name="busqueda">The busqueda.</param>
        /// <param name="cantidad">The cantidad.</param>
        /// <param name="indice">The indice.</param>
        /// <returns></returns>
        public async Task<ObservableCollection<Prices>> GetProductsPricesPaging(string busqueda = "", int cantidad = 5, int indice = 0)
        {
            try
            {
                var price = new Prices()
                {
                    Cia_id = long.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                // Products are always listed for the price list given to the constructor. The
                // search and paging arguments pass through unchanged.
                var res = await price.GetListProductsPrices(busqueda, cantidad, indice, DataPrices.precio_id);
                // ListProduct and ProductsPrice hold the same rows from the same page. The plain
                // list is what the add page receives.
                ListProduct = res.Obj;
                ProductsPrice = new ObservableCollection<Prices>(res.Obj);
                // An empty page sets IsData to false and leaves Height at its previous value.
                if (ProductsPrice.Count == 0)
                {
                    IsData = false;
                }
                else
                {
                    IsData = true;
                    // Height allows 110 per row, so 5 rows give 550. This matches the initial 110,
                    // which fits a single row.
                    Height =  ProductsPrice.Count * 110;
                }
                Records = res.Total;
                return ProductsPrice;
            }
            catch (Exception)
            {
                // On any failure an empty collection is returned. ProductsPrice, ListProduct,
                // IsData, Height and Records keep their previous values.
                return new ObservableCollection<Prices>();
            }
        }

        /// <summary>  
        /// To Delete ProductsPrice with Id.  
        /// </summary>  
        /// <param name="priceProductoDelete">The product price Id to be delete</param>  
        /// <returns></returns>  
        public async Task<bool> DeleteProductPrice(Prices priceProductoDelete)
        {
            try
            {
                // The user must confirm first. Declining returns false without any server call.
                bool answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.EliminatePriceProduct + " " + priceProductoDelete.nombre + "?", Languages.Yes, Languages.No);
                if (!answer)
                {
                    return false;
                }
                // The loading dialog closes when the block exits, including on the early return
                // after a failed response.
                using (UserDialogs.Instance.Loading(Languages.Eliminate, null, null, true, MaskType.Black))
                {
                    var price = new Prices()
                    {
                        Cia_id = long.Parse(Cia_id),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };
                    // A product's entry in a price list is identified by both precio_id and
                    // producto_id.
                    var response = await price.DeleteProductPrice(priceProductoDelete.precio_id, priceProductoDelete.producto_id);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return false;
                    }
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseEliminatePriceProduct, Languages.Accept);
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
        /// the PropertyChanged
        /// </summary> 
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> 
        /// To send event when a parameter has been invoked
        /// </summary> 
        /// <param name="name">The name.</param>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
