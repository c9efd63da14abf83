/*
 * Three click handlers each open a popup over the ticket page with PushPopupAsync, and subscribe
 * to its Disappearing event so that OnAppearing runs again once the popup closes. The contacts
 * handler first reads the customer saved as JSON under the key datosCliente in secure storage. It
 * then passes that customer to the contacts popup, with a title made from a localized prefix
 * followed by the customer's name.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfDataGrid.XForms;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenreTra.Portable.Views
{
    public partial class CrearTiquetePage : ContentPage
    {

        private async void btnShowContacts_Clicked(object sender, EventArgs e)
        {
            Cliente cliente = new Cliente();
            // If nothing is stored, no customer is available for the popup title, so the popup
            // is not shown.
            string jsoncliente = CrossSecureStorage.Current.GetValue("datosCliente", null);
            if (string.IsNullOrEmpty(jsoncliente))
                return;
            cliente = JsonConvert.DeserializeObject<Cliente>(jsoncliente);
            // Stored text of the JSON literal null deserializes to null, so the popup is skipped
            // in that case too.
            if (cliente == null)
                return;
            ContactosCliente modal = new ContactosCliente(cliente, Languages.ContactsCustomer + cliente.nombre);     
            modal.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(modal);
        }

        private async void BtnShowCharg_Clicked(object sender, EventArgs e)
        {
            OtherChargesPage modal = new OtherChargesPage();
            modal.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(modal);
        }

        private async void BtnShowExcep_Clicked(object sender, EventArgs e)
        {
            ContingencyPage modal = new ContingencyPage();
            modal.Disappearing += (sender2, e2) =>
            {
                OnAppearing(); 
            };
            await Navigation.PushPopupAsync(modal);
        }
    }
}
