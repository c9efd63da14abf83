/*
 * Opens two popups from the credit note page: the client's contacts, built from client data kept
 * as JSON in secure storage, and other charges. Each handler subscribes to the popup's
 * Disappearing event before pushing it, so the page's OnAppearing logic runs again when the popup
 * closes.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using Syncfusion.SfDataGrid.XForms;

namespace FenreTra.Portable.Views
{
    public partial class CreateCreditNotePage : ContentPage
    {
        private async void OpenClientsContacts(object sender, EventArgs e)
        {
            var cliente = new Cliente();
            var datosCliente = CrossSecureStorage.Current.GetValue("datosCliente");
            // The stored JSON replaces the empty Cliente created above.
            cliente = JsonConvert.DeserializeObject<Cliente>(datosCliente);

            var page = new ContactosCliente(cliente, Languages.TitleDocument);
            page.Disappearing += (sender2, e2) =>
            {
                // Popups do not re-trigger the page's appearing, so it is called by hand.
                OnAppearing();
            };
            await this.Navigation.PushPopupAsync(page);
        }

        private async void Btn_Clicked(object sender, EventArgs e)
        {
            var page = new OtherChargesPage();
            page.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(page);
        }
    }
}
