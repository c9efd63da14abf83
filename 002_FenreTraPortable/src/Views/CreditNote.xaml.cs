/*
 * Code-behind for a page that lists credit-note documents in a paged, searchable Syncfusion list
 * bound to a CreditNoteVM. Tapping a row that is still in process asks the view model to run it
 * again, then reloads the current page. Holding a row opens its detail through the view model,
 * after storing the row as JSON under "dataDocument". The search text is kept in secure storage
 * under "buscador", and the pager's page count is recomputed from the view model's Registros. Each
 * appearance clears a fixed set of secure-storage keys.
 */
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using Plugin.SecureStorage;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;
using FenreTra.Portable.Models;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditNote : ContentPage
    {
        CreditNoteVM creditNoteVM = new CreditNoteVM();

        /// <summary>
        /// Counts OnAppearing calls, so the first appearance skips the reload that later ones do.
        /// </summary>
        int count = 0;

        public CreditNote()
        {
            InitializeComponent();
            BindingContext = creditNoteVM;
            ltvDocuments.SelectionController = new SelectionControllerExt(ltvDocuments);
            // Drops any search term left in storage by an earlier visit before the list is used.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        private async void ListView_ItemTappedCreditNote(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            Document doc = new Document();
            doc = (Document)e.ItemData;
            // Marks the document as a credit note before it is handed to RunPending.
            doc.Tipo = "NC";

            // Only rows in the states Firmando, Hacienda or Enviando are retried. Taps on rows in
            // any other state do nothing.
            if (doc.NombreEstado == "Firmando" || doc.NombreEstado == "Hacienda" || doc.NombreEstado == "Enviando")
            {
                var respuesta = await creditNoteVM.RunPending(doc);
                if(respuesta)
                {
                    // Moving to the index the pager already shows reloads that same page, so the
                    // row's new state appears.
                    var index = dataPager.PageIndex;
                    dataPager.MoveToPage(index);
                }
            }

        }

        private void ltvDocuments_ItemHolding(object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            Document doc = new Document();
            doc = (Document)e.ItemData;
            // Only documents with Estado above 3 open the detail. A document with Estado 3 or
            // lower is ignored.
            if (doc.Estado > 3)
            {
                CrossSecureStorage.Current.SetValue("dataDocument", JsonConvert.SerializeObject(doc));
                // A reversed document reloads this page, so its row no longer offers the reversal.
                creditNoteVM.GotoDetailDocument(() => dataPager.MoveToPage(dataPager.PageIndex));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Is false only on the first appearance. Later calls come from returning to this page
            // or from the advanced-search popup closing.
            if (count != 0)
            {
                // The customer and product pages share "buscador": the list takes back its own text.
                CrossSecureStorage.Current.SetValue("buscador", searchBar.Text?.ToLower() ?? "");
                var index = dataPager.PageIndex;
                dataPager.MoveToPage(index);
            }
            count += 1;

            // These keys hold values used while building a document. Clearing them on every
            // appearance keeps an earlier form's data from being read again.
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

        public void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar search = (SearchBar)sender;
            // A null new text is treated as empty, and the term is stored lowercased.
            var buscador = (e.NewTextValue ?? "").ToLower();
            CrossSecureStorage.Current.SetValue("buscador", buscador);
            // Text made only of whitespace counts as empty. The box is cleared and page 0 of the
            // unfiltered list is loaded.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                search.Text = "";
                var borrar = creditNoteVM.GetPaginDocument(0);
                // The page count is based on five rows per page of the view model's Registros.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling((creditNoteVM.Registros / 5)));
                ltvDocuments.ItemsSource = borrar;
            }
            else
            {
                // A new search always starts from page 0.
                var filter = creditNoteVM.SearchtoList(e.NewTextValue.ToLower(),0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling((creditNoteVM.Registros / 5)));
                ltvDocuments.ItemsSource = filter;
            }
        }

        private async void AdvancedItem_Clicked(object sender, EventArgs e)
        {
            var advancedPage = new AdvancedPage("NC");
            // Calling OnAppearing when the popup closes reloads the current page, because count is
            // already nonzero by then.
            advancedPage.Disappearing += (sender2,e2) => { OnAppearing(); };
            await Navigation.PushPopupAsync(advancedPage);
        }
    }
}
