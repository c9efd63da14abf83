/*
 * An invoice-creation page bound to a CrearFacturaVM that passes state to other pages through
 * secure storage. Tapping a product row saves the view model's payment method, totals, taxes and,
 * when inventory is affected, the warehouse id, plus the product's original price and second code,
 * then pushes the product edit page. The contacts, contingency and other-charges popups call
 * OnAppearing when they close, so they run the same refresh as returning to the page. Image taps
 * open the picker chosen by the image's ClassId.
 */
using System;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.Helpers;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrearFacturaPage : ContentPage
    {
        CrearFacturaVM facturaVM = new CrearFacturaVM();
        /// <summary>
        /// Counts how many times OnAppearing has run. Zero marks the first showing, which skips the
        /// refresh.
        /// </summary>
        private int cout = 0;

        public CrearFacturaPage()
        {
            InitializeComponent();
            BindingContext = facturaVM;
        }
        private async void lvtProducts_GridTapped(object sender, GridTappedEventArgs e)
        {
            if (e.RowData != null)
            {
                // The payment method is stored as JSON and the numbers as strings via ToString,
                // which uses the current culture.
                CrossSecureStorage.Current.SetValue("tipoPago", JsonConvert.SerializeObject(facturaVM.SelectedMethodPayment));
                CrossSecureStorage.Current.SetValue("descuentoTotal", facturaVM.discountTotal.ToString());
                CrossSecureStorage.Current.SetValue("subTotal", facturaVM.subTotal.ToString());
                CrossSecureStorage.Current.SetValue("totalDocumento", facturaVM.totalDocument.ToString());
                CrossSecureStorage.Current.SetValue("impuestoTotal", facturaVM.taxeTotal.ToString());
                CrossSecureStorage.Current.SetValue("impuestoTotalEspecial", facturaVM.taxeEspecialTotal.ToString());
                CrossSecureStorage.Current.SetValue("ivaDevuelto", facturaVM.ivaDevuelto.ToString());
                // The warehouse id is only written when inventory is affected. Otherwise any
                // earlier value under that key stays in storage.
                if (facturaVM.AfectaInventarios)
                    CrossSecureStorage.Current.SetValue("bodegaIdSelected", $"{facturaVM.BodegaSelect.idBodega}");
                Producto dataProduct = (Producto)e.RowData;
                CrossSecureStorage.Current.SetValue("precioProductoOriginal", dataProduct.precioOriginal.ToString());
                // An empty string is stored instead of skipping the write, so a second code left
                // by a previously tapped product is overwritten.
                if (dataProduct.segundo_codigo != null)
                {
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", dataProduct.segundo_codigo.ToString());
                }
                else
                {
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", "");
                }

                // Subtracting one offsets the grid's header row, so the first product row is
                // passed as index 0.
                await Application.Current.MainPage.Navigation.PushAsync(new EditProductoPage(dataProduct, e.RowColumnIndex.RowIndex - 1));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Any stored PDF entry is removed on every appearance, including the calls made when a
            // popup closes.
            CrossSecureStorage.Current.DeleteKey("filePDF");
            // The first appearance only increments the counter. Every later one sets IsRefreshing
            // on the view model.
            if (cout != 0)
            {
                facturaVM.IsRefreshing = true;
            }
            cout++;
        }

        private async void Contacts_Clicked(object sender, System.EventArgs e)
        {
            Cliente customerData = new Cliente();
            var json = CrossSecureStorage.Current.GetValue("datosCliente", null);
            // With no stored customer data there is nothing to show, so no popup opens.
            if (string.IsNullOrEmpty(json))
                return;
            customerData = JsonConvert.DeserializeObject<Cliente>(json);

            var contactscustomerPage = new ContactosCliente(customerData, Languages.ContactsCustomer + customerData.nombre);
            // Closing the popup reruns OnAppearing, which clears filePDF and sets IsRefreshing, as
            // returning to the page would.
            contactscustomerPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(contactscustomerPage);
        }

        private async void Contingency_Clicked(object sender, System.EventArgs e)
        {
            var ContingencyPage = new ContingencyPage();
            ContingencyPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(ContingencyPage);
        }

        private async void OtherCharges_Clicked(object sender, System.EventArgs e)
        {
            var otherChargesPage = new OtherChargesPage();
            otherChargesPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(otherChargesPage);
        }

        private void Picker_Tapped(object sender, EventArgs e)
        {
            // The cast assumes the sender is an Image. A ClassId that matches none of the five
            // values does nothing.
            Image image = (Image)sender;
            if (image.ClassId == "activity")
            {
                activityPicker.Focus();
            }
            if (image.ClassId == "identificacion")
            {
                idPicker.Focus();
            }
            if (image.ClassId == "coin")
            {
                coinPicker.Focus();
            }
            if (image.ClassId == "payment")
            {
                paymentPicker.Focus();
            }
            if (image.ClassId == "storage")
            {
                storagePicker.Focus();
            }
        }
    }
}
