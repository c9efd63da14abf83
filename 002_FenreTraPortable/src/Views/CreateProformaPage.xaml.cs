/*
 * Screen for building a proforma, bound to a CrearProformaVM whose totals and product rows drive
 * the page. Each time the page appears it removes the "filePDF" secure-storage key, and every
 * appearance after the first sets the view model's IsRefreshing. The contacts and other-charges
 * popups call OnAppearing when they close, so closing one also triggers that refresh. Tapping a
 * product row writes the current totals and that product into secure storage, then opens the line
 * editor.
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
    public partial class CreateProformaPage : ContentPage
    {
        /// <summary>
        /// Binding context of the page and the source of the totals copied to storage when a row is
        /// tapped.
        /// </summary>
        CrearProformaVM proformaVM = new CrearProformaVM();
        /// <summary>
        /// Counts how many times OnAppearing has run, so the first display can be told apart from
        /// later ones.
        /// </summary>
        int cout = 0;
        public CreateProformaPage()
        {
            InitializeComponent();
            BindingContext = proformaVM;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CrossSecureStorage.Current.DeleteKey("filePDF");

            // On the first display cout is 0, so no refresh happens. On any later call cout is at
            // least 1, so IsRefreshing is set.
            if (cout != 0)
            {
                proformaVM.IsRefreshing = true;
            }
            cout++;
        }

        async void Contacts_Clicked(object sender, EventArgs e)
        {
            Models.Cliente customerData = new Models.Cliente();
            string json = CrossSecureStorage.Current.GetValue(Constants.customerData);
            // With no stored customer the contacts popup is not opened.
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            customerData = JsonConvert.DeserializeObject<Cliente>(json);
            ContactosCliente contactscustomerPage = new ContactosCliente(customerData, Languages.TitleDocument);
            // Closing the popup runs OnAppearing again, which clears "filePDF" and refreshes the
            // view model.
            contactscustomerPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(contactscustomerPage);
        }

        async void lvtProducts_GridTapped(object sender, GridTappedEventArgs e)
        {
            if (e.RowData != null)
            {
                // The totals are written before the editor opens, so it can read them from
                // storage.
                CrossSecureStorage.Current.SetValue("descuentoTotal", proformaVM.discountTotal.ToString());
                CrossSecureStorage.Current.SetValue("subTotal", proformaVM.subTotal.ToString());
                CrossSecureStorage.Current.SetValue("totalDocumento", proformaVM.totalDocument.ToString());
                CrossSecureStorage.Current.SetValue("impuestoTotal", proformaVM.taxeTotal.ToString());
             

                //-------- Limpiando datos
                CrossSecureStorage.Current.DeleteKey("ivaDevuelto");
                CrossSecureStorage.Current.DeleteKey("datosExoneracion");
                // The line editor looks the stock up in this warehouse, as on the invoice page.
                if (proformaVM.AfectaInventarios)
                    CrossSecureStorage.Current.SetValue("bodegaIdSelected", $"{proformaVM.BodegaSelect.idBodega}");

                Models.Producto dataProduct = (Models.Producto)e.RowData;
                CrossSecureStorage.Current.SetValue("precioProductoOriginal", dataProduct.precioOriginal.ToString());
                CrossSecureStorage.Current.SetValue("datosProducto", JsonConvert.SerializeObject(dataProduct));
             

                // A null second code is stored as an empty string, which overwrites any value left
                // from an earlier product.
                if (dataProduct.segundo_codigo != null)
                {
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", dataProduct.segundo_codigo.ToString());
                }
                else
                {
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", "");
                }
                // The grid row index is passed less one. For example, a tap on row index 3 hands
                // index 2 to the editor.
                await Application.Current.MainPage.Navigation.PushAsync(new EditProductoPage(dataProduct, e.RowColumnIndex.RowIndex - 1));
            }
        }

        async void OtherCharges_Clicked(object sender, EventArgs e)
        {
            OtherChargesPage otherChargesPage = new OtherChargesPage();
            
            // Closing this popup refreshes the page the same way the contacts popup does.
            otherChargesPage.Disappearing += (sender2, e2) => {
                OnAppearing();
            };

            await Navigation.PushPopupAsync(otherChargesPage);
        }
        void Picker_Tapped(object sender, EventArgs e)
        {
            Image image = (Image)sender;
            // The tapped image's ClassId decides which picker gets focus. Any other ClassId does
            // nothing.
            if (image.ClassId == "identificacion")
            {
                idPicker.Focus();
            }
            if (image.ClassId == "coin")
            {
                coinPicker.Focus();
            }

        }
    
    }
}
