/*
 * Two tap handlers on the proforma page open popups: one shows contacts for the client saved in
 * secure storage, the other opens the other-charges popup. Each handler subscribes to the popup's
 * Disappearing event before pushing it, so the page reruns OnAppearing when the popup closes.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Interfaces;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.Data.Extensions;
using Syncfusion.SfDataGrid.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
	public partial class CreateProformaPage : ContentPage
	{
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Cliente cliente = new Models.Cliente();
            string jsonCliente = CrossSecureStorage.Current.GetValue("datosCliente", null);
            // When GetValue returns null, the popup receives a null client; otherwise the stored
            // JSON replaces the instance created above.
            cliente = jsonCliente == null ? null : JsonConvert.DeserializeObject<Cliente>(jsonCliente);
            ContactosCliente popUp = new ContactosCliente(cliente, Languages.TitleDocument);
            // The handler is attached before the push so that no close of the popup is missed.
            popUp.Disappearing += delegate
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(popUp);
        }
        private async void TapGestureRecognizerAbonos_Tapped(object sender, EventArgs e)
        {
            OtherChargesPage popUp = new OtherChargesPage();
            popUp.Disappearing += delegate
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(popUp);
        }
    }
}
