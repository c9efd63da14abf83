/*
 * Event handlers that open popup pages over the invoice creation page, one each for customer
 * contacts, contingencies and other charges. Each handler hooks the popup's Disappearing event to
 * this page's OnAppearing before pushing the popup, so that logic runs again once the popup
 * closes.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Syncfusion.SfDataGrid.XForms;
using Rg.Plugins.Popup.Extensions;
using Plugin.SecureStorage;
using static Xamarin.Forms.Internals.Profile;
using Xamarin.Forms.Shapes;

namespace FenreTra.Portable.Views
{
    public partial class CrearFacturaPage : ContentPage
    {

        //metodos de navegar hacia otras paginas
        private async void AddContact(object sender, EventArgs e)
        {
            Cliente cliente = new Cliente();
            // The contacts popup needs the customer saved as JSON in secure storage; if nothing is
            // stored under that key, the handler returns without opening anything.
            var json = CrossSecureStorage.Current.GetValue("datosCliente", null);
            if (string.IsNullOrEmpty(json))
                return;
            cliente = JsonConvert.DeserializeObject<Cliente>(json);
            // The title is the localized prefix joined directly to the customer's name, with no
            // separator added here.
            var m = new ContactosCliente(cliente, (Languages.ContactsCustomer + cliente.nombre));
            // Subscribed before the push so that closing the popup is always caught.
            m.Disappearing += (sender2, e2) =>
           {
               OnAppearing();
           };
            await Navigation.PushPopupAsync(m);

        }

        private async void AddContingenciasPage(object sender, EventArgs e)
        {
            var m = new ContingencyPage();
            m.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(m);
        }
        private async void AddOtherCharges(object sender, EventArgs e)
        {
            var m = new OtherChargesPage();
            m.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(m);
        }
    }

}
