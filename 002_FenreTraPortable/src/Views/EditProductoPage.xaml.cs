/*
 * Hosts a Xamarin.Forms page for one product, bound to a DetalleProductoVM built from the product
 * and its index. Each time the page reappears it marks the view model as refreshing. If a
 * confirmation modal was confirmed, it reads a product stored as JSON in secure storage and passes
 * it to the view model, editing or adding a detail line according to IsEdit.
 */
using FenreTra.Portable.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProductoPage : ContentPage
    {
        DetalleProductoVM detalleProductoVM;
        /// <summary>
        /// Counts OnAppearing calls, so the first appearance can be told apart from later returns
        /// to the page.
        /// </summary>
        int cout = 0;

        public EditProductoPage(Models.Producto producto, int index)
        {
            InitializeComponent();

            detalleProductoVM = new DetalleProductoVM(producto, index);
            BindingContext = detalleProductoVM;
        }


        void Button_AddIVA(object sender, EventArgs e)
        {
            detalleProductoVM.getIvaAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On the first appearance cout is 0 and refreshing is not set; from the second
            // appearance on it is.
            if (cout != 0)
            {
                detalleProductoVM.IsRefreshing = true;
            }

            cout++;
            DetalleProductoVM detalleProductoVM2 = detalleProductoVM;
            // Both the null check and IsConfirmed must pass, so a modal that was dismissed without
            // confirming changes nothing.
            if (detalleProductoVM2.modalConfirmationModel != null && detalleProductoVM2.modalConfirmationModel.IsConfirmed)
            {
                string text = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("ProductoLineaDetalle", null);
                // A missing or empty stored value leaves the detail lines untouched.
                if (!string.IsNullOrEmpty(text))
                {
                    Models.Producto producto = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.Producto>(text);
                    if (detalleProductoVM2.IsEdit)
                    {
                        detalleProductoVM2.EditDetailLine(producto);
                    }
                    else
                    {
                        detalleProductoVM2.AddDetailLine(producto);
                    }
                }
            }
        }

        void Picker_Tapped(object sender, EventArgs e)
        {
            // Focusing the picker from a tap opens its selection list.
            this.taxesPicker.Focus();
        }
    }
}
