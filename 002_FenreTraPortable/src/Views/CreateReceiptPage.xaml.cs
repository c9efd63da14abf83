/*
 * Code-behind for a receipt page that binds a CreateReceiptVM, opens a customer contacts popup
 * built from JSON in secure storage, and focuses one of two pickers when an image is tapped.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateReceiptPage : ContentPage
    {
        public CreateReceiptPage()
        {
            InitializeComponent();
            BindingContext = new CreateReceiptVM();
        }
        async void Contacts_Clicked(object sender, EventArgs e)
        {
            Cliente customerData = new Cliente();
            // When nothing is stored under this key the null check skips deserializing, so the
            // popup gets an empty Cliente.
            var json = CrossSecureStorage.Current.GetValue("datosCliente");
            if (json != null)
                customerData = JsonConvert.DeserializeObject<Cliente>(json);
            ContactosCliente contactscustomerPage = new ContactosCliente(customerData, Languages.TitleDocument);
            // Reruns this page's appearing logic once the popup closes.
            contactscustomerPage.Disappearing += (sender2, e2) =>
            {
                this.OnAppearing();
            };
            await this.Navigation.PushPopupAsync(contactscustomerPage);
        }
        void Picker_Tapped(object sender, EventArgs e)
        {
            // The cast throws if any control other than an Image raises this handler.
            var control = (Image)sender;
            // ClassId selects the picker to open; any other value does nothing.
            if (control.ClassId == "identificacion")
            {
                idPicker.Focus();
            }
            if (control.ClassId == "payment")
            {
                paymentPicker.Focus();
            }
        }
    }
}
