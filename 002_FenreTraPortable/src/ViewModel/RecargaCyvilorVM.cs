/*
 * Drives the recharge form. ActiveCode rejects a blank code, turns IsEnabled off, and sends the
 * trimmed code with the company id and token read from secure storage. On success it refreshes the
 * stored "CountDocument" value, clears the code and shows how many documents are now available.
 * IsEnabled turns back on whether the reply is good, bad or the call throws.
 */
using System;
using System.ComponentModel;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Recharge form: sends a bought activation code, which credits the account's documents.
    /// </summary>
    public class RecargaCyvilorVM : INotifyPropertyChanged
    {
        private string code = "";
        public string Code
        {
            get { return code; }
            set
            {
                code = value;
                OnPropertyChanged("Code");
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

        public Command activeCode { get; set; }

        public RecargaCyvilorVM()
        {
            activeCode = new Command(ActiveCode);
        }

        private async void ActiveCode()
        {
            // Whitespace-only input counts as blank, so "   " gives the invalid-code alert without
            // any server call.
            if (string.IsNullOrWhiteSpace(Code))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageInvalidCode, Languages.Accept);
                return;
            }
            // Turning IsEnabled off first keeps a second tap from sending the code again while the
            // request is pending; because the try/catch catches every exception, the re-enable at
            // the end is reached on each outcome.
            IsEnabled = false;
            try
            {
                Cuenta cuenta = new Cuenta
                {
                    Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                Reply<int> res;
                // The loading overlay is disposed when this block ends, which is why res is tested
                // again below: the result alerts appear only after the overlay is gone.
                using (UserDialogs.Instance.Loading(Languages.Sending, null, null, true, MaskType.Black))
                {
                    res = await cuenta.ActivateRecharge(Code.Trim());
                    if (res.Ok)
                    {
                        // About and the daily alert read the documents left from here.
                        CrossSecureStorage.Current.SetValue("CountDocument", JsonConvert.SerializeObject(await cuenta.GetCountDocuments()));
                    }
                }
                if (res.Ok)
                {
                    Code = "";
                    await Application.Current.MainPage.DisplayAlert(Languages.Recharges, $"{Languages.DocumentsAvailable}: {res.Obj}", Languages.Accept);
                }
                else
                {
                    // An empty server message falls back to the invalid-code text, so the user
                    // always sees some reason.
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, string.IsNullOrEmpty(res.Msg) ? Languages.ErrorMessageInvalidCode : res.Msg, Languages.Accept);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
            IsEnabled = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
