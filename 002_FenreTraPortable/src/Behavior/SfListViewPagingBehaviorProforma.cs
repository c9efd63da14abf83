/*
 * Connects the "lstProformas" list and the data pager to a ProformaInvoiceVM and fills the list
 * page by page. On each OnDemandLoading request, the handler reads the stored "buscador" value.
 * With no search text, it first awaits GetProformaPaging for the requested page and then takes
 * that page with GetPaginProformaInvonces. With search text, it asks SearchtoList for matches at
 * the start index. Either way the page count comes from Registros, and no state is kept between
 * requests.
 */
using System;
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenreTra.Portable.Behavior
{
    [Preserve(AllMembers = true)]
    class SfListViewPagingBehaviorProforma : Xamarin.Forms.Behavior<ContentPage>
    {
        SfListView listView;
        ProformaInvoiceVM ProformaViewModel;
        SfDataPager dataPager;
        protected override void OnAttachedTo(ContentPage bindable)
        {
            listView = bindable.FindByName<SfListView>("lstProformas");
            dataPager = bindable.FindByName<SfDataPager>("dataPager");
            ProformaViewModel = new ProformaInvoiceVM();
            listView.BindingContext = ProformaViewModel;
            dataPager.Source = ProformaViewModel.Proformas;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;

            base.OnAttachedTo(bindable);
        }

        private async void DataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            
            var search = "";
            // A null or empty stored value leaves search as "", which picks the fetching branch.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }

            if (search == "")
            {
                // The first argument is always 0 here, followed by the pager's page size and start
                // index.
                await ProformaViewModel.GetProformaPaging(0, e.PageSize, e.StartIndex);
                var dynamicCollection = ProformaViewModel.GetPaginProformaInvonces(e.StartIndex);
                // Registros divided by five and rounded up: 14 records give 2.8, so 3 pages.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(ProformaViewModel.Registros / 5));
                listView.ItemsSource = dynamicCollection;
                dataPager.AppearanceManager = new CustomAppearance();
            }
            else
            {
                // This branch makes no fetch call. SearchtoList receives the text and the start
                // index and returns the page to show.
                var dynamicCollection = ProformaViewModel.SearchtoList(search, e.StartIndex);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(ProformaViewModel.Registros / 5));
                listView.ItemsSource = dynamicCollection;
                dataPager.AppearanceManager = new CustomAppearance();
            }

        }




        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            ProformaViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
