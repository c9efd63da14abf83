using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfDataGrid.XForms;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateCreditNoteSpecialPage : ContentPage
    {
        ///<summary>
        /// Variable de tipo FenreTra.Portable.ViewModel.CreateCreditNoteSpecialVM que permite la interacción con la vista.
        ///</summary>
        private CreateCreditNoteSpecialVM crearNotaSpecialVM = new CreateCreditNoteSpecialVM();
        int cout = 0;
        public CreateCreditNoteSpecialPage()
        {
            InitializeComponent();

            BindingContext = crearNotaSpecialVM;
        }

        /// <summary>
        ///Evento que guarda los datos del documento en memoria y muestra la vista de edición del producto seleccionado.
        /// </summary>
        /// <param name="sender"> Objeto que recibe el evento</param>
        /// <param name="e"> Parametros del Evento.</param>
        async void lvtProducts_GridTapped(object sender, Syncfusion.SfDataGrid.XForms.GridTappedEventArgs e)
        {

            // Taps on rows without data, such as the header, are ignored.
            if (e.RowData != null)
            {
                // Guardamos el tipo de pago y los totales del documento en la memoria.
                CrossSecureStorage.Current.SetValue("tipoPago", JsonConvert.SerializeObject(crearNotaSpecialVM.SelectedMethodPayment));

                CrossSecureStorage.Current.SetValue("descuentoTotal", crearNotaSpecialVM.discountTotal.ToString());
                CrossSecureStorage.Current.SetValue("subTotal", crearNotaSpecialVM.subTotal.ToString());
                CrossSecureStorage.Current.SetValue("totalDocumento", crearNotaSpecialVM.totalDocument.ToString());
                CrossSecureStorage.Current.SetValue("impuestoTotal", crearNotaSpecialVM.taxeTotal.ToString());
                CrossSecureStorage.Current.SetValue("ivaDevuelto", crearNotaSpecialVM.ivaDevuelto.ToString());
                FenreTra.Portable.Models.Producto dataProduct = (FenreTra.Portable.Models.Producto)e.RowData;
                CrossSecureStorage.Current.SetValue("precioProductoOriginal", dataProduct.precioOriginal.ToString());
                // An empty string is stored when the product has no second code, so the key never
                // keeps the previous product's value.
                if(dataProduct.segundo_codigo != null)
                {
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", dataProduct.segundo_codigo.ToString());
                }
                else
                {
                    CrossSecureStorage.Current.SetValue("segundoCodigoProducto", "");
                }
                
                // Row index is shifted down by one because the grid counts its header as row 0, so
                // the editor gets the product's position in the product list.
                await Application.Current.MainPage.Navigation.PushAsync(new EditProductoPage(dataProduct, e.RowColumnIndex.RowIndex - 1));

            }
        }

        /// <summary>
        /// Metodo que se encarga de abrir la vista de contactos del cliente para añadir un contacto a la lista y asociar el contacto seleccionado al documennto.
        /// </summary>
        /// <param name="sender"> Objeto que recibe el evento.</param>
        /// <param name="e">Parametros del Evento.</param>
        async void Contacts_Clicked(object sender, EventArgs e)
        {
            Cliente customerData = new Cliente();

            // Relies on customer data saved earlier under "datosCliente"; if it is absent, the
            // contacts page gets whatever the deserializer returns for it.
            string json = CrossSecureStorage.Current.GetValue("datosCliente");
            customerData = JsonConvert.DeserializeObject<Cliente>(json);

            ContactosCliente contactscustomerPage = new ContactosCliente(customerData, Languages.TitleDocument);
            contactscustomerPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(contactscustomerPage);

        }


        /// <summary>
        /// Also called by hand when the contacts and other-charges popups close, since a popup does
        /// not make this page appear again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any stored PDF path is cleared each time the page shows, so a stale file is never
            // reused for this note.
            CrossSecureStorage.Current.DeleteKey("filePDF");
            // The first appearance only counts; later calls, from returning pages or closing
            // popups, set IsRefreshing so the view model reloads the note.
            if(cout != 0)
            {
                crearNotaSpecialVM.IsRefreshing = true;

            }
            cout++;
        }

        /// <summary>
        /// Opens the vista de recargo a documento.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs.</param>
        async void OtherCharges_Clicked(object sender, EventArgs e)
        {
            OtherChargesPage otherChargesPage = new OtherChargesPage();
            otherChargesPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(otherChargesPage);
        }


        #region <------------------ Métodos para los pickers para mejor visualización  --------------------->

        /// <summary>
        /// Enfoca el picker a emitir por encima del picker original.
        /// </summary>
        /// <param name="sender"> Objeto que recibe el evento.</param>
        /// <param name="e">Parametros del Evento.</param>
        void Picker_Tapped(object sender, EventArgs e)
        {
            Image selectedImage = (Image)sender;

            
            // ClassId selects which picker opens; unknown ids do nothing.
            if (selectedImage.ClassId == "identificacion")
            {
                idPicker.Focus();
            }
            if (selectedImage.ClassId == "payment")
            {
                paymentPicker.Focus();
            }
            if (selectedImage.ClassId == "coin")
            {
                coinPicker.Focus();
            }
        }

        #endregion
    }



}
