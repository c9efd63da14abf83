/*
 * Shows active products page by page for one price list and opens the add-price page for a chosen
 * product. It refuses products already in that list. The price list id and its current entries are
 * given at construction, and each search replaces Products and Records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    public class ListProductPriceVM : INotifyPropertyChanged
    {
        ObservableCollection<Producto> products = null;
        /// <summary>
        /// Entries already on the price list, used only for the duplicate check in
        /// GotoAddProductPrice.
        /// </summary>
        public List<Prices> ListProduct {get;set;}

        public ObservableCollection<Producto> Products
        {
            get { return products; }
            set
            {
                products = value;
                OnPropertyChanged("Products");
            }
        }
        public string Cia_id { get; set; }
        public long precio_id { get; set; }
        /// <summary>
        /// Total number of matching products reported by the server, not the size of the current
        /// page.
        /// </summary>
        decimal records = 0;
        public decimal Records
        {
            get => records;
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public ListProductPriceVM(long precio_id, List<Prices> products)
        {
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            this.precio_id = precio_id;
            ListProduct = products;
        }
        /// <summary>
        /// Trae el listado de los productos 
        /// </summary>
        /// <returns>ObservableCollection</returns>
        public async Task<ObservableCollection<Producto>> GetProductosPaging(string busqueda = "",int cantidad = 5,int indice = 0)
        {
            // Parses Cia_id on each call and passes the search text, page size and page index
            // through with a false flag. Any failure, including a null Obj, returns an empty
            // collection and leaves Records unchanged.
            try
            {
                Producto productosSL = new Producto();
                productosSL.Cia_id = long.Parse(Cia_id);
                productosSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                Models.Reply<List<Models.Producto>> res = await productosSL.GetProductsPagingActive(busqueda, cantidad, indice, false);
                Products = new ObservableCollection<Models.Producto>(res.Obj);
                Records = res.Total;
                return Products;
            }
            catch(Exception ex)
            {
                return Products = new ObservableCollection<Models.Producto>();
            }
        }
        /// <summary>
        /// Va hacia la pagina de agregar productos al listado de precios
        /// </summary>
        public async void GotoAddProductPrice(Producto producto)
        {
            // The product id is a string and is parsed for the comparison. For example, "42"
            // matches a price entry whose producto_id is 42.
            bool boleano = ListProduct.Any(x => x.producto_id == long.Parse(producto.producto_id));
            if(boleano)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.ErrorProductPriceEqual, Languages.Accept);
                return;
            }
            // The null first argument and precio_id tie the new price to this list.
            var addProductPricePage = new AddProductPricePage(null,producto,precio_id);
            await App.Current.MainPage.Navigation.PushAsync(addProductPricePage);
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
