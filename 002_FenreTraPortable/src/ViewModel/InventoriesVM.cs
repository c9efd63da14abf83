/*
 * Backs a screen that edits the company's inventory settings: whether inventories are affected,
 * which company's stock is reduced, the warehouse and the provider. On construction it loads the
 * saved settings from the server and fills the bound properties. A later refresh applies the
 * company and provider found in secure storage under CiaAfectaSelected and ProviderSelected.
 * Saving validates the fields, may first open a confirmation page, then adds or updates depending
 * on EditMode and reloads. The company id and token are read from secure storage on every server
 * call, and several secure-storage keys carry state between these methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Linq;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Acr.UserDialogs;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace FenreTra.Portable.ViewModel
{
    public class InventoriesVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Public backing fields. Assigning one directly does not raise PropertyChanged, so bound
        /// views only update when the matching property below is set.
        /// </summary>
        public long configuracionId;
        public bool afectaInventarios;
        public long? cia_id_rebaja_existencias;
        public string ciaName;
        public Bodega bodegaSelect;
        public long bodegaID;
        public string proveedorId;
        public string proveedorName;
        /// <summary>
        /// True once a stock-reduction company is known. ExecuteRefreshCommand only applies a
        /// stored provider while this is set.
        /// </summary>
        bool ciaSelected = false;
        public long ConfiguracionId
        {
            get { return configuracionId; }
            set
            {
                configuracionId = value;
                OnPropertyChanged("ConfiguracionId");
            }
        }
        public bool AfectaInventarios
        {
            get { return afectaInventarios; }
            set
            {
                afectaInventarios = value;
                OnPropertyChanged("AfectaInventarios");
            }
        }
        public long? Cia_id_rebaja_existencias
        {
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
            set
            {
                ciaName = value;
                OnPropertyChanged("CiaName");
            }
        }
        public Bodega BodegaSelect
        {
            get { return bodegaSelect; }
            set
            {
                bodegaSelect = value;
                OnPropertyChanged("BodegaSelect");
            }
        }
        public long BodegaId
        {
            get { return bodegaID; }
            set
            {
                bodegaID = value;
                OnPropertyChanged("BodegaId");
            }
        }
        public string ProveedorId
        {
            get { return proveedorId; }
            set
            {
                proveedorId = value;
                OnPropertyChanged("ProveedorId");
            }
        }
        public string ProveedorName
        {
            get { return proveedorName; }
            set
            {
                proveedorName = value;
                OnPropertyChanged("ProveedorName");
            }
        }
        /// <summary>
        /// Raw ciaFCL string read in the constructor. The server calls below parse ciaFCL from
        /// storage again rather than using this value.
        /// </summary>
        public string Cia_id { get; set; }
        public bool EditMode
        {
            get { return editMode; }
            set
            {
                editMode = value;
                OnPropertyChanged("EditMode");
            }
        }
        public bool IsDisable
        {
            get { return isDisable; }
            set
            {
                isDisable = value;
                OnPropertyChanged("IsDisable");
            }
        }
        public bool CiaSelected
        {
            get { return ciaSelected; }
            set
            {
                ciaSelected = value;
                OnPropertyChanged("CiaSelected");
            }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        //Listado de Proveedores
        List<Proveedor> listProviders = null;
        public List<Proveedor> ListProviders
        {
            get { return listProviders; }
            set
            {
                listProviders = value;
                OnPropertyChanged("ListProviders");
            }
        }
        /// <summary>
        /// Filled by GetBodegas. GetConfiguracion looks up BodegaSelect in it by idBodega, so it
        /// must be loaded before that lookup.
        /// </summary>
        List<Bodega> listStorage = null;
        public List<Bodega> ListStorage
        {
            get { return listStorage; }
            set
            {
                listStorage = value;
                OnPropertyChanged("ListStorage");
            }
        }
        public Command deleteDataInventoriesCommand { get; set; }
        public Command refreshCommand { get; }
        public bool editMode;
        public bool isDisable;
        /// <summary>
        /// Starts true, but the constructor sets IsEnabled to false. Error paths and a successful
        /// save set it back to true.
        /// </summary>
        bool isEnabled = true;
        public bool isRefreshing;
        public Command saveDataInventoriesCommand { get; set; }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public InventoriesVM()
        {
            // GetConfiguracion is async void and runs only up to its first server await before
            // returning. The constructor therefore finishes, and deletes the confirmation flag,
            // while the load is still in flight. The commands are created first so they exist
            // before any of that starts.
            try
            {
                Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
                IsEnabled = false;
                saveDataInventoriesCommand = new Command(SaveDataInventories);
                deleteDataInventoriesCommand = new Command(DeleteDataInventories);
                refreshCommand = new Command(ExecuteRefreshCommand);
                GetConfiguracion();
                CrossSecureStorage.Current.DeleteKey("ConfirmSaveConfigInventarios");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }
        private async void ExecuteRefreshCommand()
        {
            try
            {
                // Compares the company cached in CiaAfectaSelected with the current
                // stock-reduction company.
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("CiaAfectaSelected")))
                {
                    string ciaAfecta = CrossSecureStorage.Current.GetValue("CiaAfectaSelected");
                    Company cia = JsonConvert.DeserializeObject<Company>(ciaAfecta);
                    // A different company clears the chosen warehouse and provider and reloads
                    // warehouses for the new company. For example, current 3 and stored 7 empties
                    // BodegaSelect and ProveedorId, then loads the warehouses of 7.
                    if (Cia_id_rebaja_existencias != cia.Cia_id)
                    {
                        Cia_id_rebaja_existencias = cia.Cia_id;
                        CiaName = cia.nombre;
                        CiaSelected = true;
                        BodegaId = 0;
                        BodegaSelect = null;
                        ProveedorId = "";
                        ProveedorName = "";
                        await GetBodegas();
                    }
                    else
                    {
                        // Same company: takes the provider cached under ProviderSelected, storing
                        // its numeric id as a string for ProveedorId.
                        if (CiaSelected && !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("ProviderSelected")))
                        {
                            string proveedor = CrossSecureStorage.Current.GetValue("ProviderSelected");
                            Models.Proveedor prov = JsonConvert.DeserializeObject<Models.Proveedor>(proveedor);
                            ProveedorId = prov.id_Proveedor.ToString();
                            ProveedorName = prov.nombre;
                        }
                    }
                }
                // Reset on the success path and in the catch so the refresh indicator always
                // stops.
                IsRefreshing = false;
            }
            catch (Exception ex)
            {
                IsRefreshing = false;
            }
        }
        /// <summary>
        /// Loads the warehouses of Cia_id_rebaja_existencias, not of the signed-in company. A null
        /// id throws on .Value and ends in the catch with the error alert. A failed reply leaves
        /// ListStorage holding its previous list.
        /// </summary>
        public async Task GetBodegas()
        {
            try
            {
                // The loading dialog is disposed when the using block ends, including on the early
                // return.
                using (UserDialogs.Instance.Loading(Languages.LoadingList))
                {
                    ConfiguracionInventarios inventariosConfig = new ConfiguracionInventarios
                    {
                        Cia_id = Cia_id_rebaja_existencias.Value,
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };
                    var response = await inventariosConfig.GetBodegas();
                    if (!response.Ok)
                    {
                        await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;
                    }
                    ListStorage = response.Obj;
                }
            }
            catch (Exception ex)
            {
                IsEnabled = true;
                await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }
        /// <summary>
        /// Fetches the saved configuration and caches it in secure storage. It then resolves the
        /// stock-reduction company, provider name and warehouse list, and sets the edit flags. When
        /// no configuration exists, it resets everything through CleanDataInventories.
        /// </summary>
        public async void GetConfiguracion()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Loading))
                {
                    // A missing or non-numeric ciaFCL makes long.Parse throw, which ends in the
                    // catch alert.
                    long cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                    ConfiguracionInventarios inventariosConfig = new ConfiguracionInventarios
                    {
                        Cia_id = cia_id,
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };
                    Models.Reply<Models.ConfiguracionInventarios> response = await inventariosConfig.GetConfiguracionInventarios();
                    if (response != null && !response.Ok)
                    {
                        await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;
                    }
                    if (response.Obj != null)
                    {
                        Models.ConfiguracionInventarios res = response.Obj;
                        // Caches the whole configuration as JSON and afectaInventarios as text
                        // under separate keys.
                        CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", JsonConvert.SerializeObject(response.Obj));
                        ConfiguracionId = response.Obj.configuracion_id;
                        // The bool is turned into text for storage and parsed back. For example,
                        // true becomes "True", and bool.Parse("True") gives true.
                        var afecta = response.Obj.afectaInventarios.ToString();
                        CrossSecureStorage.Current.SetValue("AfectaInventarios",afecta);
                        AfectaInventarios = bool.Parse(afecta);
                        Cia_id_rebaja_existencias = res.cia_id_rebaja_existencias;
                        BodegaId = res.id_Bodega;
                        ProveedorId = res.id_Proveedor.ToString();
                        // With no stock-reduction company saved, the signed-in company is used.
                        // For example, ciaFCL "5" makes it 5.
                        if (!res.cia_id_rebaja_existencias.HasValue)
                        {
                            Cia_id_rebaja_existencias = cia_id;
                        }
                        Models.Company company = new Models.Company()
                        {
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };
                        Models.Reply<Models.Company> resCompany = await company.GetOne(Cia_id_rebaja_existencias.Value);
                        if (resCompany != null && resCompany.Ok && resCompany.Obj != null)
                        {
                            Models.Company ciaS = resCompany.Obj;
                            // Caching the company here lets ExecuteRefreshCommand see the same id
                            // later, so a refresh does not clear the loaded warehouse and
                            // provider.
                            CrossSecureStorage.Current.SetValue("CiaAfectaSelected", JsonConvert.SerializeObject(ciaS));
                            CiaName = ciaS.nombre;
                            ConfiguracionInventarios invConfigCiaSelected = new ConfiguracionInventarios
                            {
                                Cia_id = ciaS.Cia_id,
                                Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                            };
                            Models.Reply<Models.Proveedor> resProv = await invConfigCiaSelected.GetProveedor(response.Obj.id_Proveedor);
                            // If the provider lookup fails, the name is left blank while
                            // ProveedorId keeps the saved id.
                            ProveedorName = resProv.Ok && resProv.Obj != null ? resProv.Obj.nombre : "";

                            // Warehouses must be awaited before the lookup below. Otherwise
                            // ListStorage would be null or stale, and BodegaSelect would end up
                            // null.
                            await GetBodegas();
                            BodegaSelect = ListStorage?.Where(a => a.idBodega == response.Obj.id_Bodega).FirstOrDefault();
                            // EditMode true makes the next GuardarConfiguracion call Actualizar
                            // instead of Agregar.
                            EditMode = true;
                            IsDisable = true;
                            CiaSelected = true;
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            IsEnabled = true;
                            return;
                        }
                    }
                    else
                    {
                        // No configuration stored on the server: clears all fields so the next
                        // save adds a new one.
                        CleanDataInventories();
                    }
                }
            }
            catch (Exception e)
            {
                IsEnabled = true;
                Console.WriteLine(e.Message);
                await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }
        /// <summary>
        /// Sends a two-element list, company id first and the configuration second, to Actualizar
        /// in edit mode or to Agregar otherwise. Success needs both Ok and Obj true, then the
        /// configuration is reloaded.
        /// </summary>
        public async void GuardarConfiguracion()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Loading))
                {
                    ConfiguracionInventarios inventariosConfig = new ConfiguracionInventarios
                    {
                        Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };
                    // A missing warehouse is sent as 0. For ProveedorId, "15" is sent as 15 and an
                    // empty string as 0; non-numeric text throws and ends in the catch.
                    ConfiguracionInventarios config = new ConfiguracionInventarios
                    {
                        Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                        configuracion_id = ConfiguracionId,
                        afectaInventarios = AfectaInventarios,
                        cia_idSincronizar = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                        id_Bodega = BodegaSelect != null ? BodegaSelect.idBodega : 0,
                        id_Proveedor = !string.IsNullOrEmpty(ProveedorId) ? long.Parse(ProveedorId) : 0,
                        cia_id_rebaja_existencias = Cia_id_rebaja_existencias
                    };
                    var ListJsonConfigInventories = new List<object>();
                    ListJsonConfigInventories.Add(long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")));
                    ListJsonConfigInventories.Add(config);
                    Models.Reply<bool> response;
                    if (EditMode)
                    {
                        response = await inventariosConfig.Actualizar(ListJsonConfigInventories);
                    }
                    else
                    {
                        response = await inventariosConfig.Agregar(ListJsonConfigInventories);
                    }
                    if (!response.Ok)
                    {
                        await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;
                    }
                    if (!response.Obj)
                    {
                        await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;
                    }
                    IsEnabled = true;
                    await App.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseNewConfigInventories, Languages.Accept);
                    // Clearing the flag makes the next save ask for confirmation again. The reload
                    // that follows sets EditMode to true, so later saves update.
                    CrossSecureStorage.Current.DeleteKey("ConfirmSaveConfigInventarios");
                    GetConfiguracion();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                IsEnabled = true;
                await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }
        /// <summary>
        /// Checks in order that inventories are active, a warehouse is chosen and a provider is
        /// set, each failure showing its own alert. Only then does it decide between confirmation
        /// and saving.
        /// </summary>
        public async void SaveDataInventories()
        {
            try
            {
                if (AfectaInventarios)
                {
                    if (BodegaSelect != null)
                    {
                        if (!string.IsNullOrEmpty(ProveedorId))
                        {
                            string confirmString = CrossSecureStorage.Current.GetValue("ConfirmSaveConfigInventarios");
                            // The flag is stored as JSON text. A missing value counts as "false",
                            // while "true" skips straight to GuardarConfiguracion.
                            bool confirm = JsonConvert.DeserializeObject<bool>(string.IsNullOrEmpty(confirmString) ? "false" : confirmString);
                            if (!confirm)
                            {
                                ConfiguracionInventarios inventariosConfig = new ConfiguracionInventarios
                                {
                                    Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                                };
                                // An Ok reply opens ConfirmationInventoriesConfigPage modally
                                // instead of saving. A non-Ok reply saves directly, and a null
                                // reply does nothing.
                                var response = await inventariosConfig.ObtenerCodigosRepetidos();
                                if (response != null)
                                {
                                    if (response.Ok)
                                    {
                                        ConfirmationInventoriesConfigPage confirmacionPage = new ConfirmationInventoriesConfigPage();
                                        await App.Current.MainPage.Navigation.PushModalAsync(confirmacionPage);
                                    }
                                    else
                                    {
                                        GuardarConfiguracion();
                                    }
                                }
                            }
                            else
                            {
                                GuardarConfiguracion();
                            }
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.SelectProvider, Languages.Accept);
                            return;
                        }
                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.SelectStorage, Languages.Accept);
                        return;
                    }
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ActivateInventories, Languages.Accept);
                    return;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }
        /// <summary>
        /// Deletes the configuration on the server, and clears local state only when the reply has
        /// Ok and Obj both true.
        /// </summary>
        public async void DeleteDataInventories()
        {
            try
            {
                using (UserDialogs.Instance.Loading(Languages.Loading))
                {
                    ConfiguracionInventarios inventariosConfig = new ConfiguracionInventarios
                    {
                        Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };
                    Models.Reply<bool> response = await inventariosConfig.Eliminar();
                    if (!response.Ok)
                    {
                        await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;
                    }
                    if (!response.Obj)
                    {
                        await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;
                    }
                    CleanDataInventories();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                await App.Current.MainPage.DisplayAlert(Languages.Error, Languages.ActivateInventories, Languages.Accept);
                return;
            }
        }
        /// <summary>
        /// Resets secure storage and every bound field to the no-configuration state.
        /// ConfiguracionInventarios is set to an empty string rather than removed. EditMode false
        /// makes the next save use Agregar.
        /// </summary>
        public void CleanDataInventories()
        {
            CrossSecureStorage.Current.DeleteKey("ProviderSelected");
            CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", "");
            CrossSecureStorage.Current.DeleteKey("ConfirmSaveConfigInventarios");
			CrossSecureStorage.Current.DeleteKey("CiaAfectaSelected");
			AfectaInventarios = false;
            Cia_id_rebaja_existencias = null;
            CiaName = "";
            BodegaId = 0;
            BodegaSelect = null;
            ProveedorId = "";
            ProveedorName = "";
            ConfiguracionId = 0;
            EditMode = false;
            IsDisable = false;
            CiaSelected = false;
        }
        private void Refresh()
        {
            App.Current.MainPage = new NavigationPage(new HamburgerMenu());
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies a default name, but every setter here passes its name
        /// explicitly.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this,
                                                                              new PropertyChangedEventArgs(name));
        #endregion INotifyPropertyChanged
    }
}
