/*
 * Handles the password-recovery form. ForgotPassword checks the e-mail format locally, disables
 * the form, sends the trimmed address and reports the outcome. backCommand replaces the whole main
 * page with a new login page. A failed reply and a thrown exception show the same error text, and
 * IsEnabled is restored afterwards in both cases.
 */
using System;
using System.ComponentModel;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Recover password form: sends the e-mail to the server, which mails the instructions.
    /// </summary>
    public class RecoverVM : INotifyPropertyChanged
    {
        private string _email = "";
        public string email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("email");
            }
        }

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

        public Command forgotPasswordCommand { get; set; }
        public Command backCommand { get; set; }

        public RecoverVM()
        {
            forgotPasswordCommand = new Command(ForgotPassword);
            backCommand = new Command(GoBack);
        }

        private async void ForgotPassword()
        {
            // This is only a format check; whether the address belongs to an account is decided by
            // the server reply.
            if (!EmailFormat.IsValidEmail(email))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorEmail, Languages.Accept);
                return;
            }
            IsEnabled = false;
            try
            {
                Reply<bool> res;
                // The overlay closes with the using block, before either result alert is shown.
                using (UserDialogs.Instance.Loading(Languages.Sending, null, null, true, MaskType.Black))
                {
                    // Trimming happens only here, so the format check above sees the text as
                    // typed.
                    res = await new Usuario().RecoverPassword(email.Trim());
                }
                if (res.Ok)
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseRemenberPassword, Languages.Accept);
                else
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageRemenberPassword, Languages.Accept);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // This is the same text as a refused reply, so the user sees no difference between
                // a thrown error and a refusal.
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageRemenberPassword, Languages.Accept);
            }
            IsEnabled = true;
        }

        private void GoBack()
        {
            // Assigning MainPage discards the current navigation stack instead of popping it, so
            // back cannot return to this page.
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
