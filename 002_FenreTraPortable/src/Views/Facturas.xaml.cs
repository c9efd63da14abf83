/*
 * Lists invoices in a paged, searchable list and drives the pages that act on a chosen invoice.
 * The current search text is kept in secure storage under "buscador", and the view model's paging
 * and search calls set Registros, from which the pager's page count is derived. Tapping, holding,
 * the advanced filter popup and each return to the page end by showing the pager's current page
 * again. Every appearance removes the secure storage keys that other pages write.
 */
using FenreTra.Portable.Behavior;
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Facturas : ContentPage
    {
        private FacturasVM facturasVM = new FacturasVM();
        private int count = 0;
        /// <summary>
        /// Decimal makes the division fractional so Math.Ceiling rounds up: 12 records give 12 / 5
        /// = 2.4, then 3 pages.
        /// </summary>
        private const decimal pageSizeDatapager = 5;

        public Facturas()
        {
            InitializeComponent();
            this.BindingContext = facturasVM;
            lstFacturas.SelectionController = new SelectionControllerExt(lstFacturas);
            // No search text stored earlier survives into a newly built page.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        private async void ListView_ItemTappedInvoces(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            Factura fac = new Factura();
            fac = (Factura)e.ItemData;
            // Only rows in these three states react to a tap; any other row is ignored.
            if (fac.NombreEstado == "Firmando" || fac.NombreEstado == "Hacienda" || fac.NombreEstado == "Enviando")
            {
                bool response = await facturasVM.RunPending(fac);
                if(response)
                {
                    // Only a true result re-shows the current page, so a failed run leaves the
                    // list as it was.
                    int index = dataPager.PageIndex;                    
                    dataPager.MoveToPage(index);
                }
            }
        }

        private void ListView_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            Factura factura = new Factura();
            factura = (Factura)e.ItemData;
            // Rows whose Estado is 3 or less ignore the hold.
            if(factura.Estado > 3)
            {
                // OnAppearing deletes this key, so the serialized invoice lasts only until this
                // page shows again.
                CrossSecureStorage.Current.SetValue("dataDocument", JsonConvert.SerializeObject(factura));
                // A reversed document reloads this page, so its row no longer offers the reversal.
                facturasVM.GotoDetailDocument(() => dataPager.MoveToPage(dataPager.PageIndex));
            }            
        }

        public void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var searchBar = (SearchBar)sender;
            // A null text is stored as an empty string, lowered like the search itself.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());
            if (string.IsNullOrWhiteSpace(e.NewTextValue)) 
            {
                // Whitespace-only text is cleared, so the box and the stored key agree on an empty
                // search.
                searchBar.Text = "";
                // An empty search reloads the unfiltered first page, and Registros then counts
                // every invoice.
                var listNew = facturasVM.GetPaginInvonces(0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(facturasVM.Registros / pageSizeDatapager));
                lstFacturas.ItemsSource = listNew;
            }
            else
            {
                // The search always restarts at the first page, and Registros then counts only the
                // matches.
                var listNew = facturasVM.SearchtoList(e.NewTextValue.ToLower(), 0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(facturasVM.Registros / pageSizeDatapager));
                lstFacturas.ItemsSource = listNew;
            }
        }

        #region Overrides
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The first appearance skips this step, since the constructor already cleared the
            // search and the list is new.
            if (count != 0)
            {
                // The customer and product pages share "buscador": the list takes back its own text.
                CrossSecureStorage.Current.SetValue("buscador", searchBar.Text?.ToLower() ?? "");
                // Moving to the page already shown re-shows it in place, keeping the reader on the
                // same page.
                int index = dataPager.PageIndex;
                dataPager.MoveToPage(index);
            }
            // Only the zero test reads count, so only its first change matters.
            count++;

            #region cleaned secureStorage
            // These keys are removed on every appearance, the first included, so nothing another
            // page stored carries over once this list shows again.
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
            CrossSecureStorage.Current.DeleteKey("observation");
            CrossSecureStorage.Current.DeleteKey("ivaDevuelto");
            CrossSecureStorage.Current.DeleteKey("datosProducto");
            CrossSecureStorage.Current.DeleteKey("datosExoneracion");
            CrossSecureStorage.Current.DeleteKey("datosContingencia");
            CrossSecureStorage.Current.DeleteKey("datosOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("totalOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("TipoDocumento");
            CrossSecureStorage.Current.DeleteKey("filePDF");
            CrossSecureStorage.Current.DeleteKey("resendDocument");
            CrossSecureStorage.Current.DeleteKey("typeChangeConfirmation");
            CrossSecureStorage.Current.DeleteKey("dataDocument");
            #endregion
        }
        #endregion

        #region Advanced filter logic
        async void AdvancedItem_Clicked(object sender, EventArgs e)
        {
            var popup = new AdvancedPage("Factura");
            // The popup shows over this page, so OnAppearing is called by hand when it closes,
            // re-showing the current page with the stored search restored.
            popup.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(popup);
        }
        #endregion
    }
}
