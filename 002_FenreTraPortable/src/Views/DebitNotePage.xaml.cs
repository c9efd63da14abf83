/*
 * Shows a paged, searchable list of debit notes backed by DebitNoteVM, with a data pager and a
 * list view that are reloaded whenever the search text, a document's status or the page's
 * visibility changes. The search text is kept in secure storage under "buscador", and rows are
 * reloaded by moving the pager to its current page. Tapping a document in a pending state retries
 * it, and holding one with Estado above 3 stores it as JSON before opening its detail. Each
 * appearance clears many secure-storage keys, and the advanced popup re-runs that same step when
 * it closes.
 */
using Acr.UserDialogs;
using FenreTra.Portable.Behavior;
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfDataGrid.XForms.DataPager;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.Models;
using Plugin.SecureStorage;
using FenreTra.Portable.Helpers;
using System.Collections.ObjectModel;
using Syncfusion.ListView.XForms;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebitNotePage : ContentPage
    {
        DebitNoteVM debitNoteVM = new DebitNoteVM();
        /// <summary>
        /// Counts appearances, so that only returns to the page reload the list and the first
        /// appearance does not.
        /// </summary>
        int count = 0;
        public DebitNotePage ()
		{
			InitializeComponent ();
            BindingContext = debitNoteVM;
            ltvDebitNote.SelectionController = new SelectionControllerExt(ltvDebitNote);
            // A new page starts with no stored search filter.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        private async void ltvDebitNote_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            Document doc = new Document();
            doc = (Document)e.ItemData;
            // Sets the type on the tapped list item itself, not on a copy.
            doc.Tipo = "ND";
            // Only these three state names trigger a retry; taps on any other state do nothing.
            if (doc.NombreEstado == "Firmando" || doc.NombreEstado == "Hacienda" || doc.NombreEstado == "Enviando" )
            {
                bool response = await debitNoteVM.RunPending(doc);
                if (response)
                {
                    // On success the current page is reloaded so the row shows its new state.
                    int index = dataPager.PageIndex;
                    dataPager.MoveToPage(index);
                }
            }
        }

        private void ltvDebitNote_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            Document document = new Document();
            document = (Document)e.ItemData;
            // Documents with Estado 3 or lower do not open a detail on hold.
            if (document.Estado > 3)
            {
                CrossSecureStorage.Current.SetValue("dataDocument", JsonConvert.SerializeObject(document));
                // A reversed document reloads this page, so its row no longer offers the reversal.
                debitNoteVM.GotoDetailDocument(() => dataPager.MoveToPage(dataPager.PageIndex));
            }
        }

        public void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar searchBar = (SearchBar)sender;
            // Null text is stored as an empty string, and all stored text is lowercased.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Whitespace-only text is cleared in the box as well, and the unfiltered first
                // page (index 0) is loaded.
                searchBar.Text = "";
                ObservableCollection<Document> listDebitNote = debitNoteVM.GetPaginDocument(0);
                // The page count comes from the view model's Records after the load, divided by
                // five.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(debitNoteVM.Records / 5));
                ltvDebitNote.ItemsSource = listDebitNote;
            }
            else
            {
                // A non-empty search always restarts at page 0 with the lowercased term.
                ObservableCollection<Document> listDebitNote = debitNoteVM.SearchtoList(e.NewTextValue.ToLower(),0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(debitNoteVM.Records / 5));
                ltvDebitNote.ItemsSource = listDebitNote;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Skipped on the first appearance.
            if (count != 0)
            {
                // The customer and product pages share "buscador": the list takes back its own text.
                CrossSecureStorage.Current.SetValue("buscador", searchBar.Text?.ToLower() ?? "");
                int index = dataPager.PageIndex;
                dataPager.MoveToPage(index);
            }
            count++;
            // Runs on every appearance, the first included, so values from an earlier visit, such
            // as the document stored by a hold, do not carry into the next.
            CrossSecureStorage.Current.DeleteKey("getDocumentSelect");
            CrossSecureStorage.Current.DeleteKey("getDocument");
            CrossSecureStorage.Current.DeleteKey("datosCliente");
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
            CrossSecureStorage.Current.DeleteKey("productoUnidad_id");
            CrossSecureStorage.Current.DeleteKey("producto_id");
            CrossSecureStorage.Current.DeleteKey("tipoCambio");
            CrossSecureStorage.Current.DeleteKey("observation");
            CrossSecureStorage.Current.DeleteKey("ivaDevuelto");
            CrossSecureStorage.Current.DeleteKey("datosProducto");
            CrossSecureStorage.Current.DeleteKey("datosExoneracion");
            CrossSecureStorage.Current.DeleteKey("TipoDocumento");
            CrossSecureStorage.Current.DeleteKey("NombreDocument");
            CrossSecureStorage.Current.DeleteKey("numberDocument");
            CrossSecureStorage.Current.DeleteKey("balance");
            CrossSecureStorage.Current.DeleteKey("datosOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("totalOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("filePDF");
            CrossSecureStorage.Current.DeleteKey("resendDocument");
            CrossSecureStorage.Current.DeleteKey("dataDocument");
        }

        private async void AdvancedItem_Clicked(object sender, System.EventArgs e)
        {
            // The popup is opened for the "ND" document type.
            AdvancedPage advancedPage = new AdvancedPage("ND");

            advancedPage.Disappearing += (sender2, e2) =>
            {
                // Calling OnAppearing by hand after the popup closes reloads the current page,
                // since count is already above zero, and clears the stored keys again.
                this.OnAppearing();
            };
            
            await Navigation.PushPopupAsync(advancedPage);
        }
    }
}
