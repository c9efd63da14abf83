/*
 * Connects the "ltvReceipt" list and the data pager to a ReceiptVM and serves page requests from
 * it. Each OnDemandLoading request reads the stored "buscador" value. With no text, it awaits
 * GetDocumentPaging for the page and then takes the page at the start index with GetPaginDocument.
 * With text, it asks SearchtoList for matches at that index without fetching first. Both branches
 * work out the page count again from Records and set the custom pager appearance.
 */
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenreTra.Portable.Behavior
{
    [Preserve(AllMembers = true)]
    public class SfListViewPagingBehaviorReceipt : Xamarin.Forms.Behavior<ContentPage>
    {
        public SfListView listView;
        ReceiptVM receiptViewModel;
        SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            listView = bindable.FindByName<SfListView>("ltvReceipt");
            dataPager = bindable.FindByName<SfDataPager>("dataPager");
            receiptViewModel = new ReceiptVM();
            listView.BindingContext = receiptViewModel;
            dataPager.Source = receiptViewModel.Receipt;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;

            base.OnAttachedTo(bindable);
        }

        private async void DataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            var search = "";
            // A null or empty stored value leaves search as "", which selects the fetching branch.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }

            if (search == "")
            {
                // search is always "" in this branch, so GetDocumentPaging gets the empty text
                // along with the page size and start index.
                await receiptViewModel.GetDocumentPaging(search, e.PageSize, e.StartIndex);
                var dynamicCollection = receiptViewModel.GetPaginDocument(e.StartIndex);
                // Five records a page, rounded up: 20 records give exactly 4 pages, and 21 give 5.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(receiptViewModel.Records / 5));
                listView.ItemsSource = dynamicCollection;
                dataPager.AppearanceManager = new CustomAppearance();
            }
            else
            {                
                // This branch makes no fetch call, so the page comes only from SearchtoList for
                // the text and start index.
                var dynamicCollection = receiptViewModel.SearchtoList(search, e.StartIndex);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(receiptViewModel.Records / 5));
                listView.ItemsSource = dynamicCollection;
                dataPager.AppearanceManager = new CustomAppearance();
            }
            
        }



        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            receiptViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
