/*
 * Checks the invoice form fields before creation and loads the company's inventory configuration
 * into view-model state. ValidateData stops at the first failing rule and shows a localized alert
 * for it. GetConfiguracion reads the company id and token from secure storage and fetches the
 * configuration, then caches it. It then uses the company chosen for stock reduction to fetch the
 * supplier name and the warehouse list, and preselects the configured warehouse. PropertyChanged
 * is exposed here for data binding.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    public partial class CrearFacturaVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns false at the first failing check, right after its alert, so later rules run only
        /// when earlier ones pass and the user sees one message at a time.
        /// </summary>
        private async Task<bool> ValidateData()
        {
            if (string.IsNullOrEmpty(Name))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorName, Languages.Accept);
                return false;
            }

            if (string.IsNullOrEmpty(Email) || !EmailFormat.IsValidEmail(Email))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorEmail, Languages.Accept);
                return false;
            }
            
            // For identification type "01" the value must be exactly 9 characters; an 8-character
            // value, for example, shows ErrorLengthID01.
            if (SelectTypeId.id == "01")
            {
                if(string.IsNullOrEmpty(id))
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorID, Languages.Accept);
                    return false;
                }

                if ((Id.Length != 9))
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorLengthID01, Languages.Accept);
                    return false;
                }
            }
            
            // Only the exact text "0" is rejected here; an empty type-change value passes this
            // check.
            if(typeChange == "0")
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageTypeChangeZero, Languages.Accept);
                return false;
            }
            
            // Identification type "02" requires exactly 10 characters, so a 9-character value
            // shows ErrorLengthID02.
            if (SelectTypeId.id == "02")
            {
                if(string.IsNullOrEmpty(id))
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorID, Languages.Accept);
                    return false;
                }

                if ((Id.Length != 10))
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorLengthID02, Languages.Accept);
                    return false;
                }
            }

            // Applies to every identification type, including ones other than "01" and "02", which
            // have no length rule.
            if(string.IsNullOrEmpty(Id))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorID, Languages.Accept);
                return false;
            }

            // Credit is recognized by its description text, so this rule depends on the exact
            // string "Crédito", accent included.
            if(SelectedTypePay.descripcion == "Crédito")
            {
                // Empty or non-numeric daysCredit gets the same alert as a value below 1.
                if(!int.TryParse(daysCredit, out int days) || days < 1)
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDaysCredit, Languages.Accept);
                    return false;
                }
            }

            // A payment type whose value is 3 also needs IvaInvoiceOnCredit to be non-empty.
            if(SelectedTypePay.value == 3)
            {
                if (string.IsNullOrEmpty(IvaInvoiceOnCredit))
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDaysCredit, Languages.Accept);
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Callers cannot await this async void method. Failures inside the try end in the generic
        /// error alert. The loading dialog is disposed when the using block exits, early returns
        /// included.
        /// </summary>
        public async void GetConfiguracion()
        {
            try
            {
                using (var dialogUI = UserDialogs.Instance.Loading(Languages.Loading, default, default, true, MaskType.Black))
                {

                    // long.Parse throws if ciaFCL is missing or not numeric, and the catch below
                    // turns that into the generic error alert.
                    var cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));

                    var inventariosConfig = new ConfiguracionInventarios()
                    {
                        Cia_id = cia_id,
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };

                    var response = await inventariosConfig.GetConfiguracionInventarios();

                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        return;
                    }

                    // A null Obj means no configuration exists, so the cached JSON is reset to an
                    // empty string and inventory effects are turned off.
                    if (response.Obj != null)
                    {
                        CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", JsonConvert.SerializeObject(response.Obj));
                        // The value is stored as text and then parsed back with bool.Parse. That
                        // call throws unless the text reads True or False, which ends in the
                        // catch.
                        var afecta = response.Obj.afectaInventarios.ToString();
                        CrossSecureStorage.Current.SetValue("AfectaInventarios", afecta);
                        ConfiguracionId = response.Obj.configuracion_id;
                        AfectaInventarios = bool.Parse(afecta);
                        BodegaId = response.Obj.id_Bodega;
                        BodegaEnabled = true;
                        ProveedorId = response.Obj.id_Proveedor.ToString();
                        Cia_id_rebaja_existencias = response.Obj.cia_id_rebaja_existencias;
                        // When the configuration names no stock-reduction company, this falls back
                        // to the logged-in company, so the .Value read below has a value.
                        if (!response.Obj.cia_id_rebaja_existencias.HasValue)
                        {
                            Cia_id_rebaja_existencias = cia_id;
                        }
                        var invConfigCiaSelected = new ConfiguracionInventarios()
                        {
                            Cia_id = Cia_id_rebaja_existencias.Value,
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };

                        // The supplier and the warehouses are fetched for the stock-reduction
                        // company. A failed supplier lookup leaves the name empty instead of
                        // aborting.
                        var resProv = await invConfigCiaSelected.GetProveedor(response.Obj.id_Proveedor);
                        ProveedorName = resProv.Ok && resProv.Obj != null ? resProv.Obj.nombre : "";

                        var responseBodega = await invConfigCiaSelected.GetBodegas();

                        // IsEnabled is set to true on this failure path and in the catch; the
                        // success path leaves it unchanged.
                        if (!responseBodega.Ok)
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            IsEnabled = true;
                            return;
                        }

                        ListStorage = responseBodega.Obj;

                        // BodegaSelect stays null when the configured warehouse id is not in the
                        // returned list.
                        BodegaSelect = ListStorage.Where(a => a.idBodega == response.Obj.id_Bodega).FirstOrDefault();

                    }
                    else
                    {
                        CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", "");
                        AfectaInventarios = false;
                    }
                }
            }
            catch(Exception e)
            {
                IsEnabled = true;
                Console.WriteLine(e.Message);
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when no handler is
        /// subscribed.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
