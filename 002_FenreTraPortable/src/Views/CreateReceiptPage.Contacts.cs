/*
 * Opens the client-contacts popup from the receipt page, seeded with any client saved earlier in
 * secure storage, and reruns this page's appearing logic once the popup closes.
 */
using System;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace FenreTra.Portable.Views
{ 
    public partial class CreateReceiptPage : ContentPage
    {
        private async void OnContactsClicked(object sender, EventArgs e)
        {
            FenreTra.Portable.Models.Cliente cliente = new FenreTra.Portable.Models.Cliente();
            // The client is stored as JSON under "datosCliente"; when nothing is stored, the empty
            // Cliente created above is passed instead.
            string contactoCliente = CrossSecureStorage.Current.GetValue("datosCliente", null);
            if (contactoCliente != null)
                cliente = JsonConvert.DeserializeObject<FenreTra.Portable.Models.Cliente>(contactoCliente);
            var pagina = new ContactosCliente(cliente,Languages.TitleDocument);
            // This is attached before the push, so the popup's dismissal always reaches this page.
            pagina.Disappearing += (sender2, e2) =>
            {
                this.OnAppearing();
            };
            await Navigation.PushPopupAsync(pagina);
        }
    }
}
