/*
 * Modal page that records a confirmation flag in secure storage when confirmed and then closes
 * itself; cancelling closes it without writing anything.
 */
using System;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationInventoriesConfigPage : ContentPage
    {
        public ConfirmationInventoriesConfigPage()
        {
            InitializeComponent();
        }

        async void ButtonConfirm_Clicked(System.Object sender, System.EventArgs e)
        {
            // The flag is stored as the JSON text true, so whoever reads this key gets a string to
            // deserialize rather than a bool.
            CrossSecureStorage.Current.SetValue("ConfirmSaveConfigInventarios", JsonConvert.SerializeObject(true));
            await Navigation.PopModalAsync();
        }

        async void ButtonCancel_Clicked(System.Object sender, System.EventArgs e)
        {
            // Any value already saved under the key is left unchanged.
            await Navigation.PopModalAsync();
        }
    }
}
