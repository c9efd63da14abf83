/*
 * Runs the sign-in screen. The constructor fills Usuario from credentials remembered in secure
 * storage and clears inventory keys from an earlier session. VerifyAccounts checks the input and
 * the connection, then loads the accounts for the email and password. With one account it signs in
 * at once; otherwise it pushes CuentasPage with this same instance, and Login then works from
 * SelectedAccount. Both sign-in paths get a token, write the session keys that other screens read,
 * fetch document counts, open a SignalR connection, register the device and store the inventory
 * configuration before the menu replaces MainPage.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using FenreTra.Portable.Helpers;

using Rg.Plugins.Popup.Services;

using Xamarin.Forms;

using Plugin.SecureStorage;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// View model for binding. Each settable property except Cuentas raises PropertyChanged under
    /// its own name, so bound controls refresh when it changes.
    /// </summary>
    public class LoginVM : INotifyPropertyChanged
    {
        #region Columnas
        /// <summary>
        /// Backs Usuario. It holds the typed email and password, and after a sign-in it also holds
        /// the chosen Cuenta and the Token that GenerarToken fills.
        /// </summary>
        Usuario usuario = null;
        public Usuario Usuario
        {
            get { return usuario; }
            set
            {
                usuario = value;
                OnPropertyChanged("Usuario");
            }
        }
        /// <summary>
        /// Backs SelectedAccount. It stays null until an account is chosen, and Login stops with
        /// ErrorSelectAccount while it is null.
        /// </summary>
        Cuenta cuenta = null;
        public Cuenta SelectedAccount
        {
            get { return cuenta; }
            set
            {
                cuenta = value;
                OnPropertyChanged("SelectedAccount");
            }
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// The constructor creates all five commands, each wrapping one private method of this
        /// class.
        /// </summary>
        public Command LoginCommand { get; set; }
        public Command VerifyAccountsCommand { get; set; }
        public Command NewAccountCommand { get; set; }
        public Command ForgotPasswordCommand { get; set; }
        public Command FaQCommand { get; set; }
        /// <summary>
        /// An auto-property that raises no PropertyChanged. A view reads the list that is current
        /// when it binds, as CuentasPage does when it is built after VerifyAccounts assigns the
        /// list.
        /// </summary>
        public ObservableCollection<Cuenta> Cuentas { get; set; }

        /// <summary>
        /// Starts true. VerifyAccounts sets it to true again when the connection check fails.
        /// </summary>
        private bool isEnabled = true;
        public bool IsEnabled
        {
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
            get
            {
                return isEnabled;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the commands, restores any remembered credentials and removes the stored
        /// inventory keys. It runs before any view can subscribe to PropertyChanged.
        /// </summary>
        public LoginVM()
        {
            VerifyAccountsCommand = new Command(VerifyAccounts);
            LoginCommand = new Command(Login);
            NewAccountCommand = new Command(Register);
            ForgotPasswordCommand = new Command(RememberPassword);
            FaQCommand = new Command(GoToFaQ);

            // "Credentials" holds RememberCredentials as JSON. A sign-in stores it when IsChecked
            // is on and deletes it otherwise. A missing or empty value leads to blank fields.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("Credentials", null)))
            {
                RememberCredentials c = JsonConvert.DeserializeObject<RememberCredentials>(CrossSecureStorage.Current.GetValue("Credentials", null));
                // Usuario.Cuenta takes the same email as Usuario, so the account data starts out
                // matching the remembered user.
                Usuario = new Usuario() { Email = c.Email, Password = c.Password, Cuenta = new Cuenta() { Email = c.Email } };
                // Sets the field, not the property, so no IsChecked change is raised during
                // construction.
                isChecked = c.IsCheck;
            }
            else
            {
                // Uses empty strings rather than null, so the IsNullOrEmpty and Length checks in
                // ValidateData run without a null Password.
                Usuario = new Usuario() { Email = "", Password = "", Cuenta = new Cuenta() { Email = "" } };
                isChecked = false;
            }

            // Inventory choices from an earlier session are cleared every time this view model is
            // built, so a new sign-in does not read them. VerifyAccounts and Login write
            // ConfiguracionInventarios again.
            CrossSecureStorage.Current.DeleteKey("ConfirmSaveConfigInventarios");
            CrossSecureStorage.Current.DeleteKey("AfectaInventarios");
            CrossSecureStorage.Current.DeleteKey("ProviderSelected");
            CrossSecureStorage.Current.DeleteKey("ConfiguracionInventarios");
            CrossSecureStorage.Current.DeleteKey("bodegaIdSelected");
            CrossSecureStorage.Current.DeleteKey("CiaAfectaSelected");
        }
        #endregion

        #region Eventos PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; with no subscriber the call does
        /// nothing.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        /// <summary>
        /// An async void command handler, so every failure has to be handled here. The outer catch
        /// logs any exception thrown after the call starts, including one from the network calls,
        /// storage or navigation, and shows ErrorLogin.
        /// </summary>
        async void VerifyAccounts()
        {
            try
            {
                // ValidateData has already shown the alert for the first rule that failed, so this
                // just returns.
                bool isValid = await ValidateData();
                if (!isValid) return;

                // The loading overlay closes when the using block ends. That includes the early
                // return after a failed connection check and an exception that leaves the block.
                using (UserDialogs.Instance.Loading(Languages.Logging, null, null, true, MaskType.Black))
                {
                    CheckConnection checkConnection = new CheckConnection();
                    // The API base URL comes from the "UrlAPI" application resource. If the
                    // resource is missing, the exception goes to the outer catch.
                    string url = Application.Current.Resources["UrlAPI"].ToString();
                    bool connection = await checkConnection.CheckConnectionAsync(url);
                    if (!connection)
                    {
                        this.IsEnabled = true;

                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorConnection, Languages.Accept);
                        return;
                    }

                    Cuenta cuentasSL = new Cuenta();
                    // Loads the accounts for the typed email and password. The result decides the
                    // branch: null gives ErrorAccount, one account signs in directly, and any
                    // other count opens CuentasPage.
                    List<Cuenta> account = await cuentasSL.GetAccounts(Usuario.Email, Usuario.Password);
                    // Cuentas takes the list GetAccounts returns; a null result clears it, which
                    // leads to ErrorAccount below.
                    if (account != null)
                        Cuentas = new ObservableCollection<Cuenta>(account);
                    else
                        Cuentas = null;

                    if (Cuentas != null)
                    {
                        #region Una sola cuenta
                        // A count of zero also goes to the else branch, which opens CuentasPage
                        // with an empty list.
                        if (Cuentas.Count == 1)
                        {
                            //Preparando datos del usuario
                            SelectedAccount = Cuentas[0];
                            // The chosen account is set on Usuario before GenerarToken is awaited,
                            // so the token request runs with it.
                            Usuario.Cuenta = SelectedAccount;

                            //Generar token
                            await Usuario.GenerarToken();
                            // An empty access token shows ErrorAccount and writes no session keys.
                            if (Usuario.Token.Access_token != "")
                            {
                                //Login
                                if (CrossSecureStorage.Current.HasKey("tokenFCL"))
                                {
                                    CrossSecureStorage.Current.DeleteKey("tokenFCL");
                                }
                                // These keys are the session that the rest of the app reads. For
                                // example, MantenimientoProductosList parses ciaFCL as a long and
                                // sends tokenFCL with its product requests.
                                CrossSecureStorage.Current.SetValue("tokenFCL", Usuario.Token.Access_token);
                                CrossSecureStorage.Current.SetValue("Alltoken", JsonConvert.SerializeObject(Usuario.Token));
                                CrossSecureStorage.Current.SetValue("Cuenta", JsonConvert.SerializeObject(Usuario.Cuenta));
                                CrossSecureStorage.Current.SetValue("ciaFCL", Usuario.Token.cId.ToString());
                                CrossSecureStorage.Current.SetValue("ciaIdentificacion", Usuario.Token.cIden);
                                CrossSecureStorage.Current.SetValue("ciaNombreFCL", Usuario.Token.CiaName);
                                CrossSecureStorage.Current.SetValue("userFCL", Usuario.Token.UserId.ToString());
                                CrossSecureStorage.Current.SetValue("userNameFCL", Usuario.Token.UserName);
                                CrossSecureStorage.Current.SetValue("ctaFCL", Usuario.Token.cta_id);
                                CrossSecureStorage.Current.SetValue("cMonId", Usuario.Token.cMonId);
                                // A null FechaVencimiento is stored as an empty string.
                                CrossSecureStorage.Current.SetValue("planVencimiento", Usuario.Token.FechaVencimiento ?? "");
                                CrossSecureStorage.Current.SetValue("planDiasVigencia", Usuario.Token.diasVigente.ToString() ?? "");
                                CrossSecureStorage.Current.SetValue("cVigente", Usuario.Token.Vigente.ToString() ?? "");

                                // The remember-me flag decides the next session. When it is on,
                                // email and password are stored as JSON for the constructor to
                                // restore; when it is off, the stored credentials are deleted.
                                if (IsChecked)
                                {
                                    RememberCredentials Credentials = new RememberCredentials()
                                    {
                                        Email = Usuario.Email,
                                        Password = Usuario.Password,
                                        IsCheck = true
                                    };

                                    CrossSecureStorage.Current.SetValue("Credentials", JsonConvert.SerializeObject(Credentials));
                                }
                                else
                                {
                                    CrossSecureStorage.Current.DeleteKey("Credentials");
                                }

                                // Reuses the same Cuenta instance, now with the company id and
                                // access token from the new token, to fetch the document counts.
                                cuentasSL.Cia_id = Usuario.Token.cId;
                                cuentasSL.Token = Usuario.Token.Access_token;
                                CountDocuments documentos = await cuentasSL.GetCountDocuments();
                                // Stores the counts as JSON under "CountDocument"; a null result
                                // is serialized as well.
                                CrossSecureStorage.Current.SetValue("CountDocument", JsonConvert.SerializeObject(documentos));

                                SignalRService signalR = new SignalRService();
                                // Starts the SignalR hub connection, and any earlier "signalRConn"
                                // is replaced with the string it returns.
                                string signalRConn = await signalR.StartConnenctionHub();
                                if (CrossSecureStorage.Current.HasKey("signalRConn"))
                                {
                                    CrossSecureStorage.Current.DeleteKey("signalRConn");
                                }
                                CrossSecureStorage.Current.SetValue("signalRConn", signalRConn);

                                string player_idOnesignal = "UselessInXamarinAPP";
                                // Waits two seconds before the device registration below.
                                await Task.Delay(2000);
                                //Enviamos el player_id si se generó
                                if (player_idOnesignal != null)
                                {
                                    // The device record pairs the account and user from the token
                                    // with the player id and app code, and is sent with the access
                                    // token.
                                    Dispositivo dis = new Dispositivo();
                                    dis.cta_id = Usuario.Token.cta_id;
                                    dis.usuario_id = Usuario.Token.UserId;
                                    dis.player_id = player_idOnesignal;
                                    dis.app_codigo = "013";

                                    // Any exception caught here is only logged, because the session
                                    // keys above are already stored. Login ignores the same failure.
                                    try
                                    {
                                        dis.PostDispositivoRegistrar(Usuario.Token.Access_token);
                                    }
                                    catch(Exception ex)
                                    {
                                        Console.WriteLine(ex.Message);
                                    }
                                }

                                // Awaited before navigation, so "ConfiguracionInventarios" is
                                // written before the menu opens.
                                await StoreConfiguracionInventarios();

                                // A new NavigationPage as MainPage drops the login page from the
                                // back stack.
                                Application.Current.MainPage = new NavigationPage(new HamburgerMenu());
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.ErrorAccount, Languages.Accept);
                            }
                        }
                        #endregion
                        #region Varias cuentas
                        else
                        {
                            // The page gets this instance, so it shares Cuentas, SelectedAccount
                            // and LoginCommand with the login screen.
                            CuentasPage cuentaPage = new CuentasPage(this);
                            await Application.Current.MainPage.Navigation.PushAsync(cuentaPage);
                        }
                        #endregion
                    }
                    else
                    {
                        // Reached when GetAccounts returned null.
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.ErrorAccount, Languages.Accept);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the message and shows the generic sign-in error.
                Console.WriteLine(ex.Message);
                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.ErrorLogin, Languages.Accept);
            }
        }

        /// <summary>
        /// Finishes sign-in for an account chosen on CuentasPage. It does not run ValidateData or
        /// the connection check. It stores the same session keys as the single-account path in
        /// VerifyAccounts and then opens the menu. Any exception shows ErrorLogin without logging
        /// it.
        /// </summary>
        private async void Login()
        {
            using (UserDialogs.Instance.Loading(Languages.Logging, null, null, true, MaskType.Black))
            {
                try
                {
                    // Stops with ErrorSelectAccount when no account has been chosen.
                    if (SelectedAccount == null)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.ErrorSelectAccount, Languages.Accept);
                        return;
                    }

                    // The selection is set on Usuario before GenerarToken so the token is issued
                    // for that account.
                    Usuario.Cuenta = SelectedAccount;

                    //Generar token
                    await Usuario.GenerarToken();
                    // An empty access token shows ErrorAccount and leaves storage unchanged.
                    if (Usuario.Token.Access_token != "")
                    {
                        //Login
                        if (CrossSecureStorage.Current.HasKey("tokenFCL"))
                        {
                            CrossSecureStorage.Current.DeleteKey("tokenFCL");
                        }
                        CrossSecureStorage.Current.SetValue("tokenFCL", Usuario.Token.Access_token);
                        CrossSecureStorage.Current.SetValue("Alltoken", JsonConvert.SerializeObject(Usuario.Token));
                        CrossSecureStorage.Current.SetValue("Cuenta", JsonConvert.SerializeObject(Usuario.Cuenta));
                        CrossSecureStorage.Current.SetValue("tokenFCL", Usuario.Token.Access_token);
                        CrossSecureStorage.Current.SetValue("ciaFCL", Usuario.Token.cId.ToString());
                        CrossSecureStorage.Current.SetValue("ciaIdentificacion", Usuario.Token.cIden);
                        CrossSecureStorage.Current.SetValue("ciaNombreFCL", Usuario.Token.CiaName);
                        CrossSecureStorage.Current.SetValue("userFCL", Usuario.Token.UserId.ToString());
                        CrossSecureStorage.Current.SetValue("userNameFCL", Usuario.Token.UserName);
                        CrossSecureStorage.Current.SetValue("ctaFCL", Usuario.Token.cta_id);
                        CrossSecureStorage.Current.SetValue("cMonId", Usuario.Token.cMonId);
                        CrossSecureStorage.Current.SetValue("planVencimiento", Usuario.Token.FechaVencimiento ?? "");
                        CrossSecureStorage.Current.SetValue("planDiasVigencia", Usuario.Token.diasVigente.ToString() ?? "");
                        CrossSecureStorage.Current.SetValue("cVigente", Usuario.Token.Vigente.ToString() ?? "");

                        if (IsChecked)
                        {
                            RememberCredentials Credentials = new RememberCredentials()
                            {
                                Email = Usuario.Email,
                                Password = Usuario.Password,
                                IsCheck = true
                            };

                            CrossSecureStorage.Current.SetValue("Credentials", JsonConvert.SerializeObject(Credentials));
                        }
                        else
                        {
                            CrossSecureStorage.Current.DeleteKey("Credentials");
                        }

                        // A new Cuenta carries only the company id and token that
                        // GetCountDocuments uses here.
                        Cuenta cuentasSL = new Cuenta()
                        {
                            Cia_id = Usuario.Token.cId,
                            Token = Usuario.Token.Access_token
                        };
                        CountDocuments documentos = await cuentasSL.GetCountDocuments();
                        CrossSecureStorage.Current.SetValue("CountDocument", JsonConvert.SerializeObject(documentos));

                        SignalRService signalR = new SignalRService();
                        string signalRConn = await signalR.StartConnenctionHub();
                        if (CrossSecureStorage.Current.HasKey("signalRConn"))
                        {
                            CrossSecureStorage.Current.DeleteKey("signalRConn");
                        }
                        CrossSecureStorage.Current.SetValue("signalRConn", signalRConn);

                        string player_idOnesignal = "UselessInXamarinAPP";
                        await Task.Delay(2000);
                        //Enviamos el player_id si se generó
                        if (player_idOnesignal != null)
                        {
                            Dispositivo dis = new Dispositivo();
                            dis.cta_id = Usuario.Token.cta_id;
                            dis.usuario_id = Usuario.Token.UserId;
                            dis.player_id = player_idOnesignal;
                            dis.app_codigo = "013";

                            try
                            {
                                dis.PostDispositivoRegistrar(Usuario.Token.Access_token);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Runs before the menu is shown, so the inventory key is written first.
                        await StoreConfiguracionInventarios();

                        Application.Current.MainPage = new NavigationPage(new HamburgerMenu());
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.ErrorAccount, Languages.Accept);
                    }
                }
                catch (Exception)
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.ErrorLogin, Languages.Accept);
                }
            }
        }

        /// <summary>
        /// Remember-me flag. The constructor sets it from the stored credentials, and both sign-in
        /// paths read it to store or delete them.
        /// </summary>
        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Stores the signed-in company's inventory configuration under "ConfiguracionInventarios".
        /// </summary>
        private async Task StoreConfiguracionInventarios()
        {
            // Builds the request from the company id and access token of the current
            // Usuario.Token, so it must run after GenerarToken.
            ConfiguracionInventarios inventariosConfig = new ConfiguracionInventarios()
            {
                Cia_id = Usuario.Token.cId,
                Token = Usuario.Token.Access_token
            };

            //Obtenemos la configuración de inventarios al iniciar sesión
            Reply<ConfiguracionInventarios> resInventarios = await inventariosConfig.GetConfiguracionInventarios();
            // The configuration is stored only when the reply is Ok and carries an object.
            // Otherwise the key is set to an empty string and the message is logged, so readers
            // find an empty value, not a missing key.
            if (resInventarios.Ok && resInventarios.Obj != null)
            {
                CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", JsonConvert.SerializeObject(resInventarios.Obj));
            }
            else
            {
                CrossSecureStorage.Current.SetValue("ConfiguracionInventarios", "");
                Console.WriteLine(resInventarios.Msg);
            }
        }

        /// <summary>
        /// Checks in order and stops at the first failure, showing one alert and returning false.
        /// The rules are: email empty or not a valid address, password empty, password shorter than
        /// six characters. For example, "abc12" has length 5, so it gets ErrorPasswordLength;
        /// "abc123" passes.
        /// </summary>
        private async Task<bool> ValidateData()
        {
            if (string.IsNullOrEmpty(Usuario.Email) || !EmailFormat.IsValidEmail(Usuario.Email))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorEmail, Languages.Accept);
                return false;
            }

            if (string.IsNullOrEmpty(Usuario.Password))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPassword, Languages.Accept);
                return false;
            }

            if (Usuario.Password.Length < 6)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPasswordLength, Languages.Accept);
                return false;
            }

            return true;
        }

        private void Register()
        {
            // Replaces the whole root with registration, so Back does not return to this screen.
            Application.Current.MainPage = new NavigationPage(new RegisterPage());
        }

        private void RememberPassword()
        {
            // Replaces the root with password recovery in a new NavigationPage.
            Application.Current.MainPage = new NavigationPage(new RecoverPasswordPage());
        }

        /// <summary>
        /// Unlike Register, this pushes the FAQ page on top of the current root, so Back returns
        /// here. MainPage is cast to NavigableElement to reach its Navigation.
        /// </summary>
        private void GoToFaQ()
        {
            ((NavigableElement)Application.Current.MainPage).Navigation.PushAsync(new PreguntasFrecuentesPage());
        }
    }
}
