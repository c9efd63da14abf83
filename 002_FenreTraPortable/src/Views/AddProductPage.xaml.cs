/*
 * Shows a product detail page bound to one DetalleProductoVM, and each time the page reappears
 * after a confirmed modal it reads a product stored as JSON and adds it as a new detail line or
 * applies it as an edit. The focus handlers turn the btnIVAI button on only when the element has
 * lost focus and the view model allows exoneration.
 */
using System;
using System.Threading.Tasks;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddProductPage : ContentPage
    {
        /// <summary>
        /// Serves as the binding context and is used by every handler, so the page and its handlers
        /// share one state.
        /// </summary>
        DetalleProductoVM detailProductVM = new DetalleProductoVM();

        /// <summary>
        /// Counts appearances; the first appearance leaves IsRefreshing untouched.
        /// </summary>
        int cout = 0;
        public AddProductPage()
        {
            InitializeComponent();
            this.BindingContext = detailProductVM;

          
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (cout != 0)
            {
                detailProductVM.IsRefreshing = true;
            }
            cout++;

            var viewModel = detailProductVM;
            // Only a confirmed modal leads to a change; the product arrives through secure storage
            // under the key "ProductoLineaDetalle".
            if (viewModel.modalConfirmationModel != null && viewModel.modalConfirmationModel.IsConfirmed)
            {
                var productoJson = CrossSecureStorage.Current.GetValue("ProductoLineaDetalle");

                // A missing or empty value leaves the detail lines unchanged.
                if (!string.IsNullOrEmpty(productoJson))
                {
                    Producto producto = JsonConvert.DeserializeObject<Producto>(productoJson);

                    // IsEdit decides whether the product replaces an existing line or adds a new
                    // one.
                    if (viewModel.IsEdit)
                    {
                        viewModel.EditDetailLine(producto);
                    }
                    else
                    {
                        viewModel.AddDetailLine(producto);
                    }

                }

            }

        }
        private void Button_AddIVA(object sender, EventArgs e)
        {
            detailProductVM.getIvaAsync();
        }
        private void Picker_Tapped(object sender, EventArgs e)
        {
            // Focusing the picker opens its selection list when the area is tapped.
            taxesPicker.Focus();
        }
        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            //desbloquea el boton si no esta enfocado el elemento y el flag esta en true
            if (!e.IsFocused && detailProductVM.IsEnabledExoneration)
            {
                btnIVAI.IsEnabled = true;
            }
            //bloquea el boton si esta enfocado el elemento
            else
            {
                btnIVAI.IsEnabled = false;
            }

        }
        private async void Taxe_Picker_Focused(object sender, FocusEventArgs e)
        {

            // The button update runs half a second after the event and still uses the focus state
            // the event reported.
            await Task.Delay(500);
            //desbloquea el boton si no esta enfocado el elemento y el flag esta en true
            if (!e.IsFocused && detailProductVM.IsEnabledExoneration)
            {
                btnIVAI.IsEnabled = true;
            }
            //bloquea el boton si esta enfocado el elemento
            else
            {
                btnIVAI.IsEnabled = false;
            }

        }

    }
}
