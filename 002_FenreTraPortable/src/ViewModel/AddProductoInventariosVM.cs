/*
 * Registers an existing product in the inventory system with a family, an optional subfamily and
 * costs. The constructor calls initData: without a product it shows an error and pops the page,
 * and with one it starts GetConfiguracionInventarios. That method stores the inventory
 * configuration, settles Cia_id_rebaja_existencias, and only then calls GetFamilias, which
 * requests families for that id. GetSubfamilias loads the subfamilies of SelectedFamilia.
 * SaveProduct validates the selections and costs, then posts the product under
 * Cia_id_rebaja_existencias. The load methods are async void and are not awaited, so the
 * constructor returns before any data arrives, and the lists fill in later through change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    class AddProductoInventariosVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Mirrors the configuration's afectaInventarios flag; it is set to false when the server
        /// returns no configuration.
        /// </summary>
        public bool afectaInventarios;
        public long cia_id_rebaja_existencias;
        private Producto productoSeleccionado;
        public bool AfectaInventarios
        {
            get { return afectaInventarios; }
            set
            {
                afectaInventarios = value;
                OnPropertyChanged("AfectaInventarios");
            }
        }
        /// <summary>
        /// Company id used to request families and subfamilies and to save the new product.
        /// GetConfiguracionInventarios takes it from the configuration and, when that value is
        /// null, falls back to the logged-in company id stored under "ciaFCL". Until then it is 0.
        /// </summary>
        public long Cia_id_rebaja_existencias
        {
            get { return cia_id_rebaja_existencias; }
            set
            {
                cia_id_rebaja_existencias = value;
                OnPropertyChanged("Cia_id_rebaja_existencias");
            }
        }
        public Producto ProductoSeleccionado
        {
            get { return productoSeleccionado; }
            set
            {
                productoSeleccionado = value;
                OnPropertyChanged("ProductoSeleccionado");
            }
        }
        public Familia selectedFamilia { get; set; }
        public Familia SelectedFamilia
        {
            get { return selectedFamilia; }
            set
            {
                selectedFamilia = value;
                OnPropertyChanged("SelectedFamilia");
            }
        }
        public Subfamilia selectedSubfamilia { get; set; }
        public Subfamilia SelectedSubfamilia
        {
            get { return selectedSubfamilia; }
            set
            {
                selectedSubfamilia = value;
                OnPropertyChanged("SelectedSubfamilia");
            }
        }

        /// <summary>
        /// Both costs must be non-negative to pass ValidateDatatoCreate, and both are sent as text
        /// in the saved model.
        /// </summary>
        public decimal costoInicial { get; set; }
        public decimal CostoInicial
        {
            get { return costoInicial; }
            set
            {
                costoInicial = value;
                OnPropertyChanged("CostoInicial");
            }
        }
        public decimal costo { get; set; }
        public decimal Costo
        {
            get { return costo; }
            set
            {
                costo = value;
                OnPropertyChanged("Costo");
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
        public ObservableCollection<Familia> listFamilia { get; set; }
        public ObservableCollection<Familia> ListFamilia
        {
            get { return listFamilia; }
            set
            {
                listFamilia = value;
                OnPropertyChanged("ListFamilia");
            }
        }

        public ObservableCollection<Subfamilia> listSubfamilia { get; set; }
        public ObservableCollection<Subfamilia> ListSubFamilia
        {
            get { return listSubfamilia; }
            set
            {
                listSubfamilia = value;
                OnPropertyChanged("ListSubFamilia");
            }
        }
        string title { get; set; }
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }
        public Command saveProductCommand { get; set; }
        /// <summary>
        /// initData is async void and not awaited, so saveProductCommand is assigned and the
        /// constructor returns while the configuration request may still be running.
        /// </summary>
        public AddProductoInventariosVM(Producto p)
        {
            initData(p);
            saveProductCommand = new Command(SaveProduct);
        }
        public async void initData(Producto p)
        {
            if (p != null)
            {
                // Title and product go into the backing fields without change notifications. They
                // are in place before the page binds only because this branch runs synchronously
                // from the constructor, with no await before these lines.
                title = Languages.AddProductInventories + ": " + p.nombre;
                productoSeleccionado = p;
                GetConfiguracionInventarios();
            }
            else
            {
                // Without a product there is nothing to register, so an error is shown and the
                // page is popped.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                await App.Current.MainPage.Navigation.PopAsync();
            }
        }
        public async void SaveProduct()
        {
            try
            {
                bool isValid = await ValidateDatatoCreate();
                if (!isValid)
                {
                    return;
                }
                using (UserDialogs.Instance.Loading(Languages.Create))
                {
                    // Both the list's first item and the request object carry
                    // Cia_id_rebaja_existencias, while the model's own cia_id is sent as 0.
                    long Cia_id = Cia_id_rebaja_existencias;
                    // ToString("N0") rounds the price to a whole number with group separators, and
                    // Convert.ToDecimal reads it back in the same culture. In a culture that
                    // groups with commas, 1234.56 becomes "1,235" and then 1235. impuestoVentas
                    // treats an empty montoImpuesto as 0 and throws on non-integer text such as
                    // "13.5", which lands in the catch below. id_Subfamilia is empty when no
                    // subfamily is chosen, because validation requires only a family.
                    var nProduct = new ModeloProductoInventarios()
                    {
                        cia_id = 0,
                        codigo = ProductoSeleccionado.codigo,
                        descripcion = ProductoSeleccionado.nombre,
                        costo_UV = Costo.ToString(),
                        costo_UP = 0,
                        id_Familia = SelectedFamilia.id_Familia.ToString() ?? "",
                        id_Subfamilia = SelectedSubfamilia == null ? "" : selectedSubfamilia.id_Subfamilia.ToString() ?? "",
                        costo_Inicial = CostoInicial.ToString(),
                        precio_Compra = Convert.ToDecimal(ProductoSeleccionado.precio.ToString("N0")),
                        precio_Venta = Convert.ToDecimal(ProductoSeleccionado.precio.ToString("N0")),
                        impuestoVentas = int.Parse(string.IsNullOrEmpty(ProductoSeleccionado.montoImpuesto) ? "0" : ProductoSeleccionado.montoImpuesto),
                    };
                    var ListJsonNewProduct = new List<Object> { Cia_id.ToString(), nProduct };
                    var config = new ConfiguracionInventarios()
                    {
                        Cia_id = Cia_id,
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
                    };

                    var response = await config.AgregarProducto<List<Object>>(ListJsonNewProduct);
                    if (!response.Ok)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;
                    }
                    IsEnabled = true;
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseNewProduct, Languages.Accept);
                    await App.Current.MainPage.Navigation.PopAsync();
                }

            }
            catch (Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                IsEnabled = true;
                return;
            }
        }
        /// <summary>
        /// Fetches the inventory configuration for the logged-in company. When the response has
        /// data, it caches the whole configuration as JSON and the afectaInventarios flag as text
        /// in secure storage, sets Cia_id_rebaja_existencias and then loads families. When there is
        /// no data, it clears the cached configuration and turns AfectaInventarios off without
        /// loading families. A failed response only shows an alert.
        /// </summary>
        public async void GetConfiguracionInventarios()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Loading))
                {
                    ConfiguracionInventarios inventariosConfig = new ConfiguracionInventarios
                    {
                        Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
                    };

                    var response = await inventariosConfig.GetConfiguracionInventarios();
                    if (!response.Ok)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return;
                    }

                    if (response.Obj != null)
                    {
                        CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", JsonConvert.SerializeObject(response.Obj));
                        string afecta = response.Obj.afectaInventarios.ToString();
                        CrossSecureStorage.Current.SetValue("AfectaInventarios", afecta);
                        // The flag is turned into text for storage and parsed back from that same
                        // text to set the bound property.
                        AfectaInventarios = bool.Parse(afecta);
                        Cia_id_rebaja_existencias = response.Obj.cia_id_rebaja_existencias.GetValueOrDefault();
                        // When the configuration names no company for stock, the logged-in
                        // company's id is used instead of the 0 assigned just above.
                        if (!response.Obj.cia_id_rebaja_existencias.HasValue)
                        {
                            Cia_id_rebaja_existencias = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                        }
                        // Must run after Cia_id_rebaja_existencias is settled, because GetFamilias
                        // builds its request from that id.
                        GetFamilias();

                    }
                    else
                    {
                        CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", "");
                        AfectaInventarios = false;
                    }

                }
            }
            catch (Exception e)
            {
                IsEnabled = true;
                Console.WriteLine(e.Message);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }

        /// <summary>
        /// Requires a selected family and non-negative Costo and CostoInicial; each failure shows
        /// its own alert and returns false. A subfamily is optional.
        /// </summary>
        private async Task<bool> ValidateDatatoCreate()
        {
            if (selectedFamilia == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectID, Languages.Accept);
                return false;
            }
            if (Costo < 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.Decimals, Languages.Accept);
                return false;
            }
            if (CostoInicial < 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.Decimals, Languages.Accept);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces ListFamilia with the server's families for Cia_id_rebaja_existencias and raises
        /// a change notification so bound pickers refresh. A null result leaves the list unchanged
        /// and clears the cached configuration.
        /// </summary>
        public async void GetFamilias()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Loading))
                {
                    ConfiguracionInventarios inventariosConfig = new ConfiguracionInventarios
                    {
                        Cia_id = Cia_id_rebaja_existencias,
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
                    };

                    var response = await inventariosConfig.GetFamilias();
                    if (!response.Ok)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return;
                    }

                    if (response.Obj != null)
                    {
                        ListFamilia = new ObservableCollection<Familia>(response.Obj);
                    }
                    else
                    {
                        CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", "");
                    }

                }
            }
            catch (Exception e)
            {
                listFamilia = new ObservableCollection<Familia>();
                Console.WriteLine(e.Message);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }
        /// <summary>
        /// Loads the subfamilies of SelectedFamilia, looked up by its id_Familia, into
        /// ListSubFamilia, so a family must be chosen first. With none selected, it shows the
        /// generic error and makes no request. A null result clears the cached configuration, as in
        /// GetFamilias.
        /// </summary>
        public async void GetSubfamilias()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Loading))
                {
                    ConfiguracionInventarios inventariosConfig = new ConfiguracionInventarios
                    {
                        Cia_id = Cia_id_rebaja_existencias,
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
                    };
                    if (selectedFamilia != null)
                    {
                        var response = await inventariosConfig.GetSubFamilias(selectedFamilia.id_Familia);
                        if (!response.Ok)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            return;
                        }

                        if (response.Obj != null)
                        {
                            ListSubFamilia = new ObservableCollection<Subfamilia>(response.Obj);
                        }
                        else
                        {
                            CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", "");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return;

                    }

                }
            }
            catch (Exception e)
            {
                listFamilia = new ObservableCollection<Familia>();
                Console.WriteLine(e.Message);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
