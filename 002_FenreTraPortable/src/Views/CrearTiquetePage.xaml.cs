/*
 * Code-behind for a ticket-creation page whose context is a CrearTiqueteVM. Tapping a product row
 * writes the view model's payment type, totals and the tapped product into secure storage, then
 * pushes an edit page for that product. The contacts, contingency and other-charges popups call
 * OnAppearing when they close, and from the second appearance on this sets the view model's
 * IsRefreshing flag. Tapping an image focuses the picker that matches its ClassId.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfDataGrid.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrearTiquetePage : ContentPage
    {
        readonly CrearTiqueteVM createtickketVM = new CrearTiqueteVM();
        /// <summary>
        /// Counts calls to OnAppearing; the count is checked so that only the first appearance
        /// skips the refresh.
        /// </summary>
        int cout = 0;

        public CrearTiquetePage()
        {
            InitializeComponent();
            BindingContext = createtickketVM;
        }

        async void lvtProducts_GridTapped(System.Object sender, Syncfusion.SfDataGrid.XForms.GridTappedEventArgs e)
        {
            // Taps that carry no row data do nothing.
            if(e.RowData != null)
            {
                CrossSecureStorage.Current.SetValue("tipoPago", JsonConvert.SerializeObject(createtickketVM.SelectedMethodPayment));
                CrossSecureStorage.Current.SetValue("descuentoTotal", createtickketVM.discountTotal.ToString());
                CrossSecureStorage.Current.SetValue("subTotal", createtickketVM.subTotal.ToString());
                CrossSecureStorage.Current.SetValue("totalDocumento", createtickketVM.totalTicket.ToString());
                CrossSecureStorage.Current.SetValue("impuestoTotal", createtickketVM.taxeTotal.ToString());
                CrossSecureStorage.Current.SetValue("ivaDevuelto", createtickketVM.ivaDevuelto.ToString());
                // The warehouse id is read and stored only when the ticket affects inventory.
                if (createtickketVM.AfectaInventarios)
                {
                    CrossSecureStorage.Current.SetValue("bodegaIdSelected", createtickketVM.BodegaSelect.idBodega.ToString());
                }
                // The exemption key is removed on every tap, so no value from an earlier product
                // stays under it.
                CrossSecureStorage.Current.DeleteKey("datosExoneracion");
                var dataProduct = (Producto)e.RowData;
                CrossSecureStorage.Current.SetValue("precioProductoOriginal", (dataProduct.precioOriginal).ToString());
                string jsonProducto = JsonConvert.SerializeObject(dataProduct);
                CrossSecureStorage.Current.SetValue("datosProducto", jsonProducto);
                // A null second code is stored as an empty string, so the key always holds a value
                // for the current product.
                if (dataProduct.segundo_codigo != null)
                {
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", dataProduct.segundo_codigo.ToString());
                } else
                {
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", "");
                }
                // The grid counts its header as row 0, so subtracting one turns the grid row into
                // a zero-based data index; for example, tapping the first product (RowIndex 1)
                // passes 0.
                await Application.Current.MainPage.Navigation.PushAsync(new EditProductoPage(dataProduct, e.RowColumnIndex.RowIndex - 1));
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The stored PDF entry is cleared each time the page appears, including the manual
            // calls made when a popup closes.
            CrossSecureStorage.Current.DeleteKey("filePDF");
            // On the first call cout is 0, so there is no refresh and cout becomes 1; every later
            // call sets IsRefreshing.
            if (cout != 0) { createtickketVM.IsRefreshing = true; }
            cout++;
        }

        async void Contacts_Clicked(object sender, EventArgs e)
        {
            Cliente customerData = new Cliente();
            var json = CrossSecureStorage.Current.GetValue("datosCliente", (string)null);
            // With no stored customer the contacts popup is not opened.
            if (json == null)
            {
                return;
            }
            customerData = JsonConvert.DeserializeObject<Cliente>(json);
            ContactosCliente contactscustomerPage = new ContactosCliente(customerData, Languages.ContactsCustomer + customerData.nombre);
            // Closing the popup counts as a reappearance, so the view model refreshes.
            contactscustomerPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(contactscustomerPage);
        }
        async void Contingency_Clicked(object sender, EventArgs e)
        {
            ContingencyPage contingencyPage = new ContingencyPage();
            contingencyPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(contingencyPage);
        }

        async void OtherCharges_Clicked(object sender, EventArgs e)
        {
            OtherChargesPage otherChargesPage = new OtherChargesPage();
            otherChargesPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(otherChargesPage);
        }

        void Picker_Tapped(object sender, EventArgs e)
        {
            // The cast expects the sender to be an Image; a ClassId that matches no case leaves
            // focus unchanged.
            var imageTapped = (Image)sender;
            if (imageTapped.ClassId == "activity")
            {
                activityPicker.Focus();
            }
            if (imageTapped.ClassId == "identificacion")
            {
                idPicker.Focus();
            }
            if (imageTapped.ClassId == "coin")
            {
                coinPicker.Focus();
            }
            if (imageTapped.ClassId == "payment")
            {
                paymentPicker.Focus();
            }
            if (imageTapped.ClassId == "storage")
            {
                storagePicker.Focus();
            }
        }
    }
}
