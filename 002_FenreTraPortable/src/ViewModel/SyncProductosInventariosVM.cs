/*
 * Backs the product and inventory sync screens and keeps state between calls in secure storage
 * under the keys "ciaFCL", "tokenFCL", "listCoins", "ConfiguracionInventarios" and "Products".
 * GetConfiguracion loads the inventory configuration and then the product list into Productos, and
 * GetPaginProductos cuts pages of five from that list. SincronizarTodosProductos reloads that list
 * and posts it whole. The product constructor reads coins cached by GetAllPickers and picks the
 * product's currency, and SincronizarProductoEditado posts that one edited product. Every bindable
 * property raises PropertyChanged, so the views refresh on each assignment.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace FenreTra.Portable.ViewModel
{
    public class SyncProductosInventariosVM : INotifyPropertyChanged
    {
        #region LOGICA DE SINCRONIZACION

        // Lista de monedas, selecciona la moneda del producto.
        public void UpdatePickers()
        {
            // Reads the list cached by GetAllPickers, so that must have finished first; assigning
            // through ListCoins also runs its setter, which picks SelectCoin.
            ListCoins = new ObservableCollection<Moneda>(JsonConvert.DeserializeObject<List<Moneda>>(CrossSecureStorage.Current.GetValue("listCoins")));
        }
        //Obtiene las monedas para el picker, lo guarda en memoria 
        public async void GetAllPickers()
        {
            // As async void, callers cannot await this; the cache is only written once GetCoins
            // returns.
            CrossSecureStorage.Current.SetValue("listCoins", JsonConvert.SerializeObject(await GetCoins()));
        }

        //Muestra la pantalla o ventana para editar el producto
        public async void GoToEditProductoMoneda(ProductoMoneda p)
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new SyncProductosInventariosEdit(p));
        }

        #endregion LOGICA DE SINCRONIZACION

        #region OBTENER INFORMACION

        // Metodo para obtener las monedas para el picker
        private async Task<ObservableCollection<Moneda>> GetCoins()
        {
            try
            {
                Moneda coin = new Moneda();
                coin.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                // Any failure, including a missing token, falls into the catch below and yields an
                // empty collection, so the picker shows no coins instead of an error.
                var conins = new ObservableCollection<Moneda>(await coin.GetCoins());
                return conins;
            }
            catch(Exception)
            {
                return new ObservableCollection<Moneda>();
            }
        }

        //Metodo para obtener la configuracion inventarios
        public async Task GetConfiguracion()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Loading, null, null, true, MaskType.Black))
                {
                    // long.Parse throws if the stored company id is missing or not numeric, and
                    // the catch below then shows the generic error.
                    long cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                    var inventariosConfig = new ConfiguracionInventarios();
                    inventariosConfig.Cia_id = cia_id;
                    inventariosConfig.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    Reply<ConfiguracionInventarios> response = await inventariosConfig.GetConfiguracionInventarios();
                    //Respuesta exitosa
                    if (response != null && response.Ok)
                    {
                        if (response.Obj != null)
                        {
                            ConfiguracionInventarios res = response.Obj;
                            // The whole configuration is cached as JSON so other screens can read
                            // it without another request.
                            CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", Newtonsoft.Json.JsonConvert.SerializeObject(response.Obj));
                            Cia_id_rebaja_existencias = res.cia_id_rebaja_existencias;

                        }

                        // When the server gives no stock-deduction company, the current company id
                        // is used.
                        if (Cia_id_rebaja_existencias == null)
                        {
                            Cia_id_rebaja_existencias = cia_id;
                        }
                        // Runs only after a successful reply, so Productos is only replaced when
                        // the configuration request succeeds.
                        await GetListProductosInventarios();
                    }
                    // Si ocurre un error en respuesta
                    else if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return;
                    }
                }
            }
            // si ocurre un error en la funcion
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }

        //Metodo para obtener todos los productos
        public async Task<ObservableCollection<ProductoMoneda>> GetListProductosInventarios()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.LoadingList, null, null, true, MaskType.Black))
                {
                    long Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                    ConfiguracionInventarios inventarios = new ConfiguracionInventarios();
                    inventarios.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    // Products are requested for the company from "ciaFCL", not for
                    // Cia_id_rebaja_existencias.
                    var res = await inventarios.GetProductosInventarios(Cia_id);
                    if(res != null && res.Obj != null)
                    {
                        
                        List<ProductoMoneda> temporalList = res.Obj;
                        int countButtonId = 0;
                        // All with a predicate that always returns true is used only to visit
                        // every item. Items get button ids 0, 1, 2… in server order, and a
                        // product with no moneda from the server gets "CRC".
                        temporalList.All(a =>
                        {
                            a.button1ID = countButtonId++;
                            if (string.IsNullOrEmpty(a.moneda)) a.moneda = "CRC";
                            return true;
                        });

                        Productos = new ObservableCollection<ProductoMoneda>(temporalList);
                        // Records counts the full list returned by the server, not one page.
                        Records = res.Obj.Count;
                        string listProductos = Newtonsoft.Json.JsonConvert.SerializeObject(Productos);
                        // The list, after the id and currency defaults above, is cached under
                        // "Products"; an empty reply also overwrites the cache with an empty list.
                        CrossSecureStorage.Current.SetValue("Products", listProductos);
                    }
                    else
                    {
                        Productos = new ObservableCollection<ProductoMoneda>();
                        Records = 0;
                        string listProductos = Newtonsoft.Json.JsonConvert.SerializeObject(Productos);
                        CrossSecureStorage.Current.SetValue("Products", listProductos);
                        return Productos;
                    }                   
                }
                return Productos;
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageGettingData, Languages.Accept);
                // On failure Productos is set to a new empty collection; SincronizarTodosProductos
                // sees that new object and still goes on to send it.
                return Productos = new ObservableCollection<ProductoMoneda>();
            }
        }

        //Metodo para obtener los productos paginados
        public ObservableCollection<ProductoMoneda> GetPaginProductos(int index)
        {
            // Pages hold five items from Productos; index is the first item of the page, and 0
            // means the first page. Example with 12 products: index 0 gives items 0 to 4, index 5
            // gives 5 to 9, index 10 gives 10 and 11 because the end is capped at the count.
            try
            {
                List<ProductoMoneda> temporal = new List<ProductoMoneda>();
                int starIndex = 0;
                if (index == 0)
                {
                    // On the first page, a list shorter than five is taken whole.
                    if (5 > Productos.Count)
                    {
                        index = Productos.Count;
                    }
                    else
                    {
                        index = 5;
                    }
                }
                else
                {
                    starIndex = index;
                    index += 5;
                    if (index > Productos.Count)
                    {
                        index = Productos.Count;
                    }
                }                
                // count walks from starIndex up to the capped end held in index.
                int count = starIndex;

                // The check keeps the do-while from reading item 0 of an empty list. An index at
                // or past the end still makes the loop read outside the list, and that throws into
                // the catch, giving an empty page; a null Productos ends there too.
                if (Productos.Count > 0)
                {
                    do
                    {
                        temporal.Add(Productos[count]);
                        count++;
                    } while (count < index);
                }              
                // Button ids restart at 0 on every page, so each id is a position within the page,
                // not within the full list.
                int countButtonId = 0;
                temporal.All(a =>
                {
                    a.button1ID = countButtonId++;
                    return true;
                });
                PaginProductos = new ObservableCollection<ProductoMoneda>(temporal);
                Records = Productos.Count;
                
            }
            catch (Exception)
            {
                PaginProductos = new ObservableCollection<ProductoMoneda>();
            }
            return PaginProductos;
        }

        #endregion OBTENER INFORMACION

        #region CONSTRUCTOR DE LA CLASE

        /// <summary>
        /// Backing field for Cia_id_rebaja_existencias; null until GetConfiguracion fills it.
        /// </summary>
        public long? cia_id_rebaja_existencias = null;
        public string ciaName;

        public ProductoMoneda productoData;

        public ObservableCollection<Moneda> listCoins;
        public Moneda selectCoin;
        public string price;
        /// <summary>
        /// Holds the company id as the raw string from storage; the methods below parse their own
        /// copy instead of using it.
        /// </summary>
        public string Cia_id { get; set; }
        public long? Cia_id_rebaja_existencias {
            get { return cia_id_rebaja_existencias; }
            set
            {
                cia_id_rebaja_existencias = value;
                OnPropertyChanged("Cia_id_rebaja_existencias");
            }
        }
        public string CiaName
        {
            get { return ciaName; }
            set {
                ciaName = value;
                OnPropertyChanged("CiaName");
            }
        }
        public ProductoMoneda ProductoData
        {
            get { return productoData; }
            set
            {
                productoData = value;
                OnPropertyChanged("ProductoData");
            }
        }
        public ObservableCollection<Moneda> ListCoins
        {
            get { return listCoins; }
            set
            {
                listCoins = value;
                OnPropertyChanged("ListCoins");
                // Chooses the selected coin from the new list: "CRC" when there is no product,
                // otherwise the product's currency code. FirstOrDefault leaves SelectCoin null
                // when no coin matches, which ValidateDatatoEdit then rejects.
                if (ProductoData == null)
                {
                    SelectCoin = ListCoins.FirstOrDefault(pt => pt.moneda_id == "CRC");
                }
                else
                {
                    SelectCoin = ListCoins.FirstOrDefault(pt => pt.moneda_id == ProductoData.moneda);
                }
            }
        }
        public ObservableCollection<ProductoMoneda> Productos
        {
            get { return productos; }
            set
            {
                productos = value;
                OnPropertyChanged("Productos");
            }
        }
        public Moneda SelectCoin
        {
            get { return selectCoin; }
            set
            {
                selectCoin = value;
                OnPropertyChanged("SelectCoin");
            }
        }
        public string Price {
            get { return price; }
            set
            {
                price = value;
                OnPropertyChanged("Price");
            }
        }
        /// <summary>
        /// Decimal although it always holds a whole count of products.
        /// </summary>
        public decimal Records
        {
            get { return records; }
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }
        public ObservableCollection<ProductoMoneda> PaginProductos
        {
            get { return paginProductos; }
            set
            {
                paginProductos = value;
                OnPropertyChanged("PaginProductos");
            }
        }
        public ObservableCollection<ProductoMoneda> productos = null;
        private decimal records = 0;
        private ObservableCollection<ProductoMoneda> paginProductos = null;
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
        public bool isRefreshing = false;
        public bool IsRefreshing
        {
            get => isRefreshing;

            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        public bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// Only the product constructor sets this; with the parameterless constructor it stays
        /// null.
        /// </summary>
        public Command refreshCommand { get; }
        public Command syncProductCommand { get; set; }
        public Command syncAllProductsCommand { get; set; }

        // Constructor
        public SyncProductosInventariosVM()
        {
            // The parameterless constructor serves the screen that syncs every product, so only
            // the sync-all command is created.
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");

            title = Languages.Synchronize + " all";
            syncAllProductsCommand = new Command(SincronizarTodosProductos);
        }

        public SyncProductosInventariosVM(ProductoMoneda cProduct)
        {
            // The field is set before UpdatePickers so the ListCoins setter finds ProductoData and
            // selects the product's own currency instead of "CRC".
            productoData = cProduct;
            title = Languages.Synchronize + " " + cProduct.descripcion;
            isEnabled = true;

            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            UpdatePickers();
            // The price is formatted with the current culture, and ValidateDatatoEdit and
            // SincronizarProductoEditado parse it back with the current culture too.
            price = cProduct.precio_Venta.ToString();
            syncProductCommand = new Command(SincronizarProductoEditado);
            refreshCommand = new Command(ExecuteRefreshCommand);
        }


        #endregion CONSTRUCTOR DE LA CLASE

        #region SINCRONIZACION

        //Sincronizar todos los productos
        public async void SincronizarTodosProductos()
        {
            try
            {
                using (UserDialogs.Instance.Loading(FenreTra.Portable.Helpers.Languages.Create, null, null, true, MaskType.Black))
                {
                    long Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                    // This reloads the product list before sending. GetConfiguracion shows its
                    // own errors, so the send stops if the list was not reloaded.
                    var previousProductos = Productos;
                    await GetConfiguracion();
                    if (Productos == null || ReferenceEquals(Productos, previousProductos)) { return; }
                    List<Object> ListJsonNewProduct = new List<object>();
                    // The request body is a two-item list: the company id as a string, then the
                    // product collection.
                    ListJsonNewProduct.Add(Cia_id.ToString());
                    ListJsonNewProduct.Add(Productos);
                    ConfiguracionInventarios config = new ConfiguracionInventarios()
                    {
                        Cia_id = Cia_id,
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
                    };
                    var response = await config.SincronizarProductos(ListJsonNewProduct);

                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(FenreTra.Portable.Helpers.Languages.Error, FenreTra.Portable.Helpers.Languages.ErrorMessage, FenreTra.Portable.Helpers.Languages.Accept);
                        return;
                    }

                    await Application.Current.MainPage.DisplayAlert(FenreTra.Portable.Helpers.Languages.Message, FenreTra.Portable.Helpers.Languages.MessageResponseNewProduct, FenreTra.Portable.Helpers.Languages.Accept);
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(FenreTra.Portable.Helpers.Languages.Error, FenreTra.Portable.Helpers.Languages.ErrorMessage, FenreTra.Portable.Helpers.Languages.Accept);
                return;
            }
        }

        //Sincronizar el producto
        public async void SincronizarProductoEditado()
        {
            try
            {
                // Validation runs before the loading dialog so its alerts are not hidden behind
                // the mask.
                var isValid = await ValidateDatatoEdit();
                if (!isValid) { return; }
                using (UserDialogs.Instance.Loading(FenreTra.Portable.Helpers.Languages.Create, null, null, true, MaskType.Black))
                {
                    long Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));

                    var nProduct = ProductoData;
                    // The selected coin id and the parsed price are written onto ProductoData
                    // before it is sent.
                    nProduct.moneda = SelectCoin.moneda_id;
                    nProduct.precio_Venta = decimal.Parse(Price);

                    // SincronizarProducto is async void and is not awaited, so the page pops at
                    // once; the send's own loading dialog and result alert follow while or after
                    // the page closes.
                    SincronizarProducto(nProduct);
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(FenreTra.Portable.Helpers.Languages.Error, FenreTra.Portable.Helpers.Languages.ErrorMessage, FenreTra.Portable.Helpers.Languages.Accept);
                return;
            }
        }

        public async void SincronizarProducto(ProductoMoneda pProducto)
        {
            try
            {

                using (UserDialogs.Instance.Loading(FenreTra.Portable.Helpers.Languages.Create, null, null, true, MaskType.Black))
                {
                    long Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                    List<Object> ListJsonNewProduct = new List<object>();
                    ListJsonNewProduct.Add(Cia_id.ToString());
                    // Same two-item body as the full sync, but with one product instead of the
                    // collection.
                    ListJsonNewProduct.Add(pProducto);
                    ConfiguracionInventarios config = new ConfiguracionInventarios()
                    {
                        Cia_id = Cia_id,
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
                    };
                    // Uses the single-product endpoint, SincronizarProducto, not
                    // SincronizarProductos.
                    var response = await config.SincronizarProducto(ListJsonNewProduct);

                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(FenreTra.Portable.Helpers.Languages.Error, FenreTra.Portable.Helpers.Languages.ErrorMessage, FenreTra.Portable.Helpers.Languages.Accept);
                        return;
                    }

                    await Application.Current.MainPage.DisplayAlert(FenreTra.Portable.Helpers.Languages.Message, FenreTra.Portable.Helpers.Languages.MessageResponseNewProduct, FenreTra.Portable.Helpers.Languages.Accept);

                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(FenreTra.Portable.Helpers.Languages.Error, FenreTra.Portable.Helpers.Languages.ErrorMessage, FenreTra.Portable.Helpers.Languages.Accept);
                return;
            }
        }

        #endregion SINCRONIZACION

        #region ON PROPERTY CHANGED
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter in this class passes the property name explicitly, so the CallerMemberName
        /// default is not relied on.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName]string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private async Task<bool> ValidateDatatoEdit()
        {
            if (string.IsNullOrEmpty(Price))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPrice, Languages.Accept);
                return false;
            }

            if (Convert.ToDouble(Price) < 0)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPriceNegative, Languages.Accept);
                return false;
            }

            if (SelectCoin != null)
            {
                if (string.IsNullOrEmpty(SelectCoin.moneda_id))
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.SelectCoin, Languages.Accept);
                    return false;
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.SelectCoin, Languages.Accept);
                return false;
            }
            return true;
        }

        private void ExecuteRefreshCommand()
        {
            // Nothing is reloaded here; it only stops the pull-to-refresh indicator.
            this.IsRefreshing = false;
        }
        #endregion ON PROPERTY CHANGED
    }
}
