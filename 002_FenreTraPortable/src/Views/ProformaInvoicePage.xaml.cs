/*
 * Lists proforma invoices in a pageable, searchable list bound to a ProformaInvoiceVM, and hands
 * the held item on to that view model. The search text is shared with other code through the
 * "buscador" secure-storage key, which the constructor clears and each search or return to the
 * page rewrites. Holding an item stores it as JSON under "dataDocument" before the view model is
 * told to open its menu. Each appearance clears a fixed set of document-entry keys, and closing
 * the advanced-options popup runs that same appearance logic.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProformaInvoicePage : ContentPage
	{
        /// <summary>
        /// One view model serves as binding context and as the source of every list and page count
        /// this page sets.
        /// </summary>
        ProformaInvoiceVM proformaVM = new ProformaInvoiceVM();
        /// <summary>
        /// Counts appearances so the first one, which follows the constructor, skips restoring the
        /// search and page.
        /// </summary>
        int count = 0;
        public ProformaInvoicePage ()
		{
			InitializeComponent ();

            BindingContext = proformaVM;
            
            CrossSecureStorage.Current.DeleteKey("buscador");
		}
        
        void ListView_ItemHolding(object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            Proforma proforma = new Proforma();

            proforma = (Proforma)e.ItemData;
            // The proforma is saved before navigation so the next screen can read it from
            // "dataDocument".
            CrossSecureStorage.Current.SetValue("dataDocument", JsonConvert.SerializeObject(proforma));

            proformaVM.GotoMenuProforma(proforma.proformaEncabezado_id, proforma.facturado);
        }

        public void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar searchBar = (SearchBar)sender;

            // A null new text is stored as an empty string, so the key always holds lowercase
            // text.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Whitespace-only input is reset to an empty box, and the unfiltered first page is
                // loaded.
                searchBar.Text = "";
                var countries = proformaVM.GetPaginProformaInvonces(0);

                // Five rows per page: with Registros at 12, 12 / 5 = 2.4 rounds up to 3 pages.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(proformaVM.Registros / 5));

                lstProformas.ItemsSource = countries;
            }
            else
            {
                // The search starts again at page 0 with the lowercased text.
                var data = proformaVM.SearchtoList(e.NewTextValue.ToLower(), 0);

                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(proformaVM.Registros / 5));

                lstProformas.ItemsSource = data;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (count != 0)
            {
                // The customer and product pages share "buscador": the list takes back its own text.
                CrossSecureStorage.Current.SetValue("buscador", searchBar.Text?.ToLower() ?? "");
                int i = dataPager.PageIndex;
                // Moving to the current index reloads that page with the restored search text.
                dataPager.MoveToPage(i);
            }

            count++;

            // These keys are cleared on every appearance, including the first, so each new
            // document starts without earlier entry data.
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
            CrossSecureStorage.Current.DeleteKey("datosOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("totalOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("filePDF");
            CrossSecureStorage.Current.DeleteKey("resendDocument");
            CrossSecureStorage.Current.DeleteKey("typeChangeConfirmation");
            CrossSecureStorage.Current.DeleteKey("namePage");
        }

        private async void AdvancedItem_Clicked(object sender, EventArgs e)
        {
            AdvancedPage advancedPage = new AdvancedPage("Proforma");
            // Closing the popup reruns OnAppearing, which raises count, restores the search and
            // page, and clears the keys again.
            advancedPage.Disappearing += (sender2, e2) => {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(advancedPage);
        }
    }
}
