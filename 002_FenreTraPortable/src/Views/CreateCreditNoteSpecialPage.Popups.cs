/*
 * Opens two popups from the credit note page, one with the contacts of the client kept in secure
 * storage and one for other charges; when either popup disappears, the page's OnAppearing runs
 * again so the page can reload.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using FenreTra.Portable.Helpers;
using Xamarin.Essentials;
using Plugin.SecureStorage;

using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;
using Acr.UserDialogs;
using Syncfusion.GridCommon.ScrollAxis;
using Newtonsoft.Json;

namespace FenreTra.Portable.Views
{
    public partial class CreateCreditNoteSpecialPage : ContentPage
    {
       

    

        async void bntAddConsumptor_Clicked(object sender, EventArgs e)
        {
            var _cliente = new Models.Cliente();
   
            var datos = CrossSecureStorage.Current.GetValue("datosCliente", null);

            // The client read as JSON under "datosCliente" replaces the empty one created above.
            _cliente = JsonConvert.DeserializeObject<Models.Cliente>(datos);

            var view = new ContactosCliente(_cliente,Languages.TitleDocument);

            // Subscribed before the push, so closing the popup triggers the refresh.
            view.Disappearing += (sender2, e2) =>
            { this.OnAppearing(); };

            await Navigation.PushPopupAsync(view);

        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            var view = new OtherChargesPage();

            view.Disappearing += (sender2, e2) =>
            { this.OnAppearing(); };

            await Navigation.PushPopupAsync(view);
        }
    }
}
