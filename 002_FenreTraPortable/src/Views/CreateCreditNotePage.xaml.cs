/*
 * Builds a credit or debit note. Tapping a product row saves the note's totals, payment method,
 * warehouse and the product's price and second code to secure storage, then opens an edit page for
 * that row. The contacts and other-charges popups call OnAppearing when they close, which sets
 * IsRefreshing on every appearance after the first. Tapping an icon focuses the picker named by
 * its ClassId.
 */
using System;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateCreditNotePage : ContentPage
    {
        // The search page stores the note's name, so a debit note stays a debit note.
        private CrearNotaCreditoVM crearNotaVM = CrossSecureStorage.Current.GetValue("NombreDocument") == Languages.DebitNote
            ? new CrearNotaCreditoVM(Languages.DebitNote, "ND") : new CrearNotaCreditoVM(Languages.CreditNote, "NC");
        /// <summary>
        /// Counts how many times the page has appeared; at zero, which is the first appearance, no
        /// refresh is requested.
        /// </summary>
        int cout = 0;

        public CreateCreditNotePage()
        {
            InitializeComponent();
            // The event handlers below all read and write this one view model instance.
            this.BindingContext = crearNotaVM;
        }

        async void lvtProducts_GridTapped(object sender, GridTappedEventArgs e)
        {
            if (e.RowData != null)
            {
                // These values are stored before navigation so the edit page can read them back
                // from storage; the payment method is saved as JSON.
                CrossSecureStorage.Current.SetValue("tipoPago", JsonConvert.SerializeObject(crearNotaVM.SelectedMethodPayment));
                CrossSecureStorage.Current.SetValue("descuentoTotal", crearNotaVM.discountTotal.ToString());
                /*Para enviar los total calculados en la factura*/
                CrossSecureStorage.Current.SetValue("subTotal", crearNotaVM.subTotal.ToString());
                CrossSecureStorage.Current.SetValue("totalDocumento", crearNotaVM.totalDocument.ToString());
                CrossSecureStorage.Current.SetValue("impuestoTotal", crearNotaVM.taxeTotal.ToString());

                CrossSecureStorage.Current.SetValue("ivaDevuelto", crearNotaVM.ivaDevuelto.ToString());

                if (crearNotaVM.AfectaInventarios)
                {
                    // The warehouse is stored only when the note affects inventory; otherwise any
                    // earlier value under this key is left in place.
                    CrossSecureStorage.Current.SetValue("bodegaIdSelected", crearNotaVM.BodegaSelect.idBodega.ToString() ?? "");
                }

                Producto dataProduct = (Producto)e.RowData;
                CrossSecureStorage.Current.SetValue("precioProductoOriginal", dataProduct.precioOriginal.ToString());

                if (dataProduct.segundo_codigo != null)
                {
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", dataProduct.segundo_codigo.ToString());
                }
                else
                {
                    // An empty string is written here, rather than skipping the key, so a code
                    // from a previously tapped product is replaced.
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", "");
                }

                // The grid row index is reduced by one before being passed to the edit page as the
                // product's position.
                await Application.Current.MainPage.Navigation.PushAsync(new EditProductoPage(dataProduct, e.RowColumnIndex.RowIndex - 1));
            }
        }

        async void Contacts_Clicked(object sender, EventArgs e)
        {
            
            Cliente customerData = new Cliente();
            var json = CrossSecureStorage.Current.GetValue("datosCliente", null);
            // The customer is read from JSON that was saved under datosCliente before this page
            // was used.
            customerData = JsonConvert.DeserializeObject<Cliente>(json);
            
            var contactscustomerPage = new ContactosCliente(customerData,Languages.TitleDocument);
            contactscustomerPage.Disappearing += (sender2, e2) => 
            {
                // By the time a popup closes, cout is already above zero, so this call sets
                // IsRefreshing and reloads the note.
                this.OnAppearing();
            };
            await Navigation.PushPopupAsync(contactscustomerPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CrossSecureStorage.Current.DeleteKey("filePDF");
            if (cout != 0)
            {
                crearNotaVM.IsRefreshing = true;
            }
            cout++;
        }

        async void OtherCharges_Clicked(object sender, EventArgs e)
        {
            var otherChargesPage = new OtherChargesPage();
            otherChargesPage.Disappearing += (sender2, e2) =>
            {
                // Uses the same refresh-on-close path as the contacts popup.
                this.OnAppearing();
            };
            await Navigation.PushPopupAsync(otherChargesPage);
        }

        void Picker_Tapped(object sender, EventArgs e)
        {
            var tappedImage = (Image)sender;

            // Each check is a separate if; a ClassId that matches none of the three does nothing.
            if (tappedImage.ClassId == "identificacion")
            {
                idPicker.Focus();
            }
            if (tappedImage.ClassId == "payment")
            {
                paymentPicker.Focus();
            }
            if (tappedImage.ClassId == "storage")
            {
                storagePicker.Focus();
            }
        }
    }
}
