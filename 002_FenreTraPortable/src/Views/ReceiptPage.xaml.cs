/*
 * Code-behind for a receipt list page: it binds to a ReceiptVM, filters and pages the list through
 * a search bar and a data pager, and shares state with other pages through secure storage. The
 * search text is kept under "buscador", which is deleted each time the page is built. Each
 * appearance clears keys left over from document flows. Holding a receipt that is not voided
 * stores it as JSON and passes it to the view model. Closing the advanced popup runs the
 * appearance logic again.
 */
using System;
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.Models;
using Syncfusion.Licensing;
using Plugin.SecureStorage;
using Syncfusion.SfDataGrid.XForms;

namespace FenreTra.Portable.Views
{
    public partial class ReceiptPage : ContentPage
    {
        ReceiptVM receiptVM = new ReceiptVM();
        /// <summary>
        /// Counts appearances, so only the first one skips reloading the pager's current page.
        /// </summary>
        private int count = 0;

        public ReceiptPage()
        {
            InitializeComponent();
            BindingContext = receiptVM;
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        public void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var searchBar = (SearchBar)sender;
            // The lowercased filter is stored, or an empty string when the new text is null.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Whitespace-only input is reset to empty, and the unfiltered list is shown from
                // page 0.
                searchBar.Text = "";
                var getdocuments = receiptVM.GetPaginDocument(0);
                // The page count assumes five records per page, taken from the Records value the
                // view model set during the previous call.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(receiptVM.Records / 5));
                ltvReceipt.ItemsSource = getdocuments;
            }
            else
            {
                // Any new search text starts again at page 0 of the matching results.
                var receipt = receiptVM.SearchtoList(e.NewTextValue.ToLower(), 0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(receiptVM.Records / 5));
                ltvReceipt.ItemsSource = receipt;


            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (count != 0)
            {
                // Moving to the page already shown reloads it, so changes made on other pages show
                // when the user returns.
                var pageIndex = dataPager.PageIndex;
                dataPager.MoveToPage(pageIndex);
            }
            count++;

            // These keys hold the selected document's data for other pages; deleting them keeps
            // values from one document out of the next.
            CrossSecureStorage.Current.DeleteKey("getDocumentSelect");
            CrossSecureStorage.Current.DeleteKey("getDocument");
            CrossSecureStorage.Current.DeleteKey("TipoDocumento");
            CrossSecureStorage.Current.DeleteKey("NombreDocument");
            CrossSecureStorage.Current.DeleteKey("numberDocument");
            CrossSecureStorage.Current.DeleteKey("datosCliente");
            CrossSecureStorage.Current.DeleteKey("totalDocumento");
            CrossSecureStorage.Current.DeleteKey("tipoCambio");
            CrossSecureStorage.Current.DeleteKey("observation");
            CrossSecureStorage.Current.DeleteKey("clienteNombre");
            CrossSecureStorage.Current.DeleteKey("precio_id");
            CrossSecureStorage.Current.DeleteKey("resendDocument");
            CrossSecureStorage.Current.DeleteKey("TipoDocumento");
            CrossSecureStorage.Current.DeleteKey("filePDF");
            CrossSecureStorage.Current.DeleteKey("namePage");
        }

        private void ListView_ItemHolding(object sender, ItemHoldingEventArgs e)
        {

            Document document = new Document();
            document = (Document)e.ItemData;
            // Only receipts not voided yet open details (download, resend, print, void).
            if (document.anulado == false)
            {
                CrossSecureStorage.Current.SetValue("dataDocument", Newtonsoft.Json.JsonConvert.SerializeObject(document));
                receiptVM.GotoDetailRecipt(document);
            }
        }


        private async void AdvancedItem_Clicked(object sender, EventArgs e)
        {
            AdvancedPage advancedPage = new AdvancedPage("RC");
            // The popup has no result callback, so the list is refreshed through OnAppearing when
            // the popup closes.
            advancedPage.Disappearing +=
             ((sender2, e2) => {
                 OnAppearing();
             });
            await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, advancedPage);

        }

        
    }
}
