/*
 * Collects the sign-up fields and validates them in a fixed order. It then sends them, with the
 * chosen identification type's code, to open the account; on success it confirms and returns to a
 * fresh login page. Name, Id, Email and Password raise no change notification, so values set from
 * code would not reach the view. IsEnabled, which does notify, locks the form during the call.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Register form: opens an account with its company and administrator, who then signs in.
    /// </summary>
    public class RegisterVM : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// The four identification types are fixed here; id is the code sent to the server and name
        /// is the text the user chooses by.
        /// </summary>
        public ObservableCollection<TipoId> ListTypeId { get; set; }
        public TipoId SelectedTypeId { get; set; }

        private bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public Command registerCommand { get; set; }
        public Command backCommand { get; set; }

        public RegisterVM()
        {
            ListTypeId = new ObservableCollection<TipoId>
            {
                new TipoId{id="01", name="Cédula Física"  },
                new TipoId{id="02", name="Cédula Jurídica" },
                new TipoId{id="03", name="DIMEX" },
                new TipoId{id="04", name="NITE" }
            };
            registerCommand = new Command(Register);
            backCommand = new Command(GoBack);
        }

        private async void Register()
        {
            // The first failing check wins and only its message is shown. For example, a blank
            // name together with a three-letter password reports only ErrorName. Password is
            // neither trimmed nor checked for whitespace, so six spaces pass both password tests.
            string error = string.IsNullOrWhiteSpace(Name) ? Languages.ErrorName
                : SelectedTypeId == null ? Languages.ErrorSelectID
                : string.IsNullOrWhiteSpace(Id) ? Languages.ErrorID
                : !EmailFormat.IsValidEmail(Email) ? Languages.ErrorEmail
                : string.IsNullOrEmpty(Password) ? Languages.ErrorPassword
                : Password.Length < 6 ? Languages.ErrorPasswordLength : null;
            if (error != null)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, error, Languages.Accept);
                return;
            }
            IsEnabled = false;
            try
            {
                Reply<bool> res;
                // The overlay is disposed when the block ends, before any result alert appears.
                using (UserDialogs.Instance.Loading(Languages.Registering, null, null, true, MaskType.Black))
                {
                    // Name, Id and Email are trimmed before sending; the password goes exactly as
                    // typed.
                    res = await new Cuenta().Register(Name.Trim(), SelectedTypeId.id, Id.Trim(), Email.Trim(), Password);
                }
                if (res.Ok)
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseRegister, Languages.Accept);
                    // GoBack waits for the alert to close, then swaps the main page, leaving this
                    // form behind.
                    GoBack();
                }
                else
                {
                    // The server message is appended after the generic registration error,
                    // separated by a space.
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, $"{Languages.ErrorMessageRegister} {res.Msg}", Languages.Accept);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageRegister, Languages.Accept);
            }
            // This line also runs after a successful registration, when the page has already been
            // replaced.
            IsEnabled = true;
        }

        private void GoBack()
        {
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
