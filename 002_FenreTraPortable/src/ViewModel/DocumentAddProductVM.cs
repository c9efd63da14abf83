/*
 * Loads one page of active products and, when "precio_id" is in secure storage, overwrites each
 * product's price and currency with its entry from that price list before publishing the page.
 * Company id and token are read from storage on each load. selectProduct only stores the chosen
 * product as JSON and does no navigation.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Pages the active products for a document line, priced from the customer's price list
    /// ("precio_id") when it has one, and hands the chosen one to the line editor ("datosProducto").
    /// </summary>
    public class DocumentAddProductVM : INotifyPropertyChanged
    {
        private ObservableCollection<Producto> products = new ObservableCollection<Producto>();
        public ObservableCollection<Producto> Products
        {
            get { return products; }
            set
            {
                products = value;
                OnPropertyChanged("Products");
            }
        }

        private decimal records = 0;
        public decimal Records
        {
            get { return records; }
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }

        public async Task<ObservableCollection<Producto>> GetProductosPaging(string busqueda, int cantidad = 5, int indice = 0)
        {
            try
            {
                long cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                string token = CrossSecureStorage.Current.GetValue("tokenFCL");
                Producto productSL = new Producto { Cia_id = cia_id, Token = token };
                var res = await productSL.GetProductsPaging(busqueda, cantidad, indice, 1);

                // This key is written by DocumentAddCustomerVM.selectCustomer and deleted there
                // when the chosen customer has no price list.
                string precio_id = CrossSecureStorage.Current.GetValue("precio_id");
                if (!string.IsNullOrEmpty(precio_id))
                {
                    Prices pricesSL = new Prices { Cia_id = cia_id, Token = token };
                    // The price list is fetched once per page load and then searched in memory for
                    // each product, instead of one request per product.
                    var prices = await pricesSL.GetListProductsPrices("", 0, 0, long.Parse(precio_id));
                    foreach (var product in res.Obj)
                    {
                        // Ids are compared as text; a product with no entry, or a null prices.Obj,
                        // keeps the price and currency from the product list.
                        var price = prices.Obj?.FirstOrDefault(p => p.producto_id.ToString() == product.producto_id);
                        if (price != null)
                        {
                            product.precio = price.precio;
                            product.moneda_id = price.moneda_id;
                        }
                    }
                }
                // Prices are applied before the collection is published, so the view never shows
                // the unadjusted prices.
                Products = new ObservableCollection<Producto>(res.Obj);
                Records = res.Total;
                return Products;
            }
            catch (Exception)
            {
                // Any failure, including a non-numeric "precio_id", empties the list and leaves
                // Records unchanged.
                return Products = new ObservableCollection<Producto>();
            }
        }

        public void selectProduct(Producto product)
        {
            CrossSecureStorage.Current.SetValue("datosProducto", JsonConvert.SerializeObject(product));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
