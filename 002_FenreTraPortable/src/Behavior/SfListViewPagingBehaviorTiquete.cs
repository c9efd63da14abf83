/*
 * Connects the "ltvTickets" list and the data pager to a TiquetesVM and fills the list one page at
 * a time. Each OnDemandLoading request reads the stored "buscador" value. With no text, it awaits
 * GetListTickets and then asks GetPaginListTickets for the page at the start index. With text, it
 * calls SearchtoList for that index without reloading. No request count is kept, so the unfiltered
 * branch loads the ticket list again on every page request.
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
    public class SfListViewPagingBehaviorTiquete : Xamarin.Forms.Behavior<ContentPage>
    {
        public SfListView listView;
        TiquetesVM ticketViewModel;
        SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            listView = bindable.FindByName<SfListView>("ltvTickets");
            dataPager = bindable.FindByName<SfDataPager>("dataPager");
            ticketViewModel = new TiquetesVM();
            listView.BindingContext = ticketViewModel;
            dataPager.Source = ticketViewModel.Tickets;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;

            base.OnAttachedTo(bindable);
        }

        private async void DataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            var search = "";
            // A null or empty stored value leaves search as "", which picks the reloading branch.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }

            if (search == "")
            {
              
                // The full ticket list is awaited again before each unfiltered page is taken, so
                // the page reflects the latest load.
                await ticketViewModel.GetListTickets();
                var dynamicCollection = ticketViewModel.GetPaginListTickets(e.StartIndex);
                // Five records a page, rounded up: 16 records give 3.2, so 4 pages.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(ticketViewModel.Records / 5));
                listView.ItemsSource = dynamicCollection;                
                dataPager.AppearanceManager = new CustomAppearance();
            }
            else
            {                
                // The search branch does not reload; SearchtoList gets the text and the start
                // index.
                var dynamicCollection = ticketViewModel.SearchtoList(search, e.StartIndex);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(ticketViewModel.Records / 5));
                listView.ItemsSource = dynamicCollection;
                dataPager.AppearanceManager = new CustomAppearance();
            }

        }




        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            ticketViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
