/*
 * Shows a paged, searchable list of tickets whose data comes from TiquetesVM and a data pager.
 * Taps and long presses act on a ticket depending on its state, and each refreshes the list by
 * moving the pager to its current page. The search text is kept in secure storage under
 * "buscador". That key and the stored values for a document are reset when the page is built and
 * each time it appears, including after the advanced-search popup closes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using FenreTra.Portable.DataPagerColor;
using Syncfusion.ListView.XForms;
using Rg.Plugins.Popup.Extensions;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TiquetesPage : ContentPage
    {
        TiquetesVM tiquetesVM = new TiquetesVM();
        /// <summary>
        /// Counts how many times the page has appeared. Zero means the first appearance, which
        /// skips the reapplied search and the page reload.
        /// </summary>
        int count = 0;
        public TiquetesPage()
        {
            InitializeComponent();
            BindingContext = tiquetesVM;
            // Replaces the list view's default selection handling with SelectionControllerExt,
            // bound to this list.
            ltvTickets.SelectionController = new SelectionControllerExt(ltvTickets);

            // Clears any search text that another page left under the shared key.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        /// <summary>  
        /// Invoked when the item is tapped.  
        /// </summary>  
        /// <param name="sender">The sender.</param>  
        /// <param name="e">The <see cref="Syncfusion.ListView.XForms.ItemTappedEventArgs"/> instance containing the event data.</param>  
        private async void ListView_ItemTappedInvoces(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            Tiquete tick = new Tiquete();
            tick = (Tiquete)e.ItemData;

            // Only tickets in these three states are retried through RunPending. Taps on tickets
            // in any other state do nothing.
            if (tick.NombreEstado == "Firmando" || tick.NombreEstado == "Hacienda" || tick.NombreEstado == "Enviando")
            {
                bool response = await this.tiquetesVM.RunPending(tick);
                if (response)
                {
                    // Moving to the page already shown reloads it, so the row shows the ticket's
                    // updated state once RunPending returns true.
                    var index = this.dataPager.PageIndex;
                    this.dataPager.MoveToPage(index);
                }
            }
        }

        private void ListView_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            Tiquete tick = new Tiquete();
            tick = (Tiquete)e.ItemData;
            // Only tickets whose Estado is above 3 open the detail page. The ticket is passed to
            // it as JSON under "dataDocument", which OnAppearing later deletes.
            if (tick.Estado > 3)
            {
                CrossSecureStorage.Current.SetValue("dataDocument", JsonConvert.SerializeObject(tick));
                // A reversed document reloads this page, so its row no longer offers the reversal.
                this.tiquetesVM.GotoDetailDocument(() => this.dataPager.MoveToPage(this.dataPager.PageIndex));
            }
        }

        public void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var autocompleteStackLayout = (SearchBar)sender;
            // The lowercased text is stored even when it is null, as an empty string, so the
            // stored filter always matches the bar.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Whitespace-only input is reset to empty, and the list goes back to the first
                // page without a filter.
                autocompleteStackLayout.Text = "";

                System.Collections.ObjectModel.ObservableCollection<Tiquete> data = this.tiquetesVM.GetPaginListTickets(0);
                // The page count comes from the record total the view model kept after loading,
                // divided into pages of five rows.
                this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling((this.tiquetesVM.Records / 5)));
                ltvTickets.ItemsSource = data;
            }
            else
            {
                // The filtered search always starts at page 0, whatever page was shown before.
                System.Collections.ObjectModel.ObservableCollection<Tiquete> listaFiltro = this.tiquetesVM.SearchtoList(e.NewTextValue.ToLower(),0);
                this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling((this.tiquetesVM.Records / 5)));
                ltvTickets.ItemsSource = listaFiltro;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Later appearances restore this page's search text before reloading, because other
            // pages may have changed the shared key.
            if (count != 0)
            {
                // The customer and product pages share "buscador": the list takes back its own text.
                CrossSecureStorage.Current.SetValue("buscador", searchBar.Text?.ToLower() ?? "");
                var index = this.dataPager.PageIndex;
                this.dataPager.MoveToPage(index);
            }

            count++;
            // Removes stored values for a document, such as customer, products, totals, payment
            // choices and the selected ticket. Each return to the list therefore starts with none
            // of them.
            CrossSecureStorage.Current.DeleteKey("clienteNombre");
            CrossSecureStorage.Current.DeleteKey("precio_id");
            CrossSecureStorage.Current.DeleteKey("nombreProducto");
            CrossSecureStorage.Current.DeleteKey("codigoProducto");
            CrossSecureStorage.Current.DeleteKey("precioProducto");
            CrossSecureStorage.Current.DeleteKey("listaProductosDocumento");
            CrossSecureStorage.Current.DeleteKey("descuentoTotal");
            CrossSecureStorage.Current.DeleteKey("subTotal");
            CrossSecureStorage.Current.DeleteKey("totalDocumento");
            CrossSecureStorage.Current.DeleteKey("impuestoTotal");
            CrossSecureStorage.Current.DeleteKey("impuestoTotalEspecial");
            CrossSecureStorage.Current.DeleteKey("indexFormaPago");
            CrossSecureStorage.Current.DeleteKey("indexTipoMoneda");
            CrossSecureStorage.Current.DeleteKey("indexTipoPago");
            CrossSecureStorage.Current.DeleteKey("indexActividadEconomica");
            CrossSecureStorage.Current.DeleteKey("datosCliente");
            CrossSecureStorage.Current.DeleteKey("productoUnidad_id");
            CrossSecureStorage.Current.DeleteKey("producto_id");
            CrossSecureStorage.Current.DeleteKey("tipoCambio");
            CrossSecureStorage.Current.DeleteKey("tipoPago");
            CrossSecureStorage.Current.DeleteKey("observation");
            CrossSecureStorage.Current.DeleteKey("ivaDevuelto");
            CrossSecureStorage.Current.DeleteKey("datosProducto");
            CrossSecureStorage.Current.DeleteKey("datosExoneracion");
            CrossSecureStorage.Current.DeleteKey("datosContingencia");
            CrossSecureStorage.Current.DeleteKey("datosOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("totalOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("dataDocument");
            CrossSecureStorage.Current.DeleteKey("TipoDocumento");
            CrossSecureStorage.Current.DeleteKey("filePDF");
            CrossSecureStorage.Current.DeleteKey("resendDocument");
            CrossSecureStorage.Current.DeleteKey("typeChangeConfirmation");
        }

        private async void AdvancedItem_Clicked(object sender, EventArgs e)
        {
            AdvancedPage advancedPage = new AdvancedPage("Tiquete");
            // Closing the popup runs the same refresh and cleanup as a normal appearance. By then
            // count is nonzero, so the current page reloads.
            advancedPage.Disappearing += (sender2, e2) =>
            {
                this.OnAppearing();
            };
            await Navigation.PushPopupAsync(advancedPage);
        }
    }
}
