/*
 * Connects the page's "ltvModalCompanies" list and its data pager to a CompaniesVM, and serves the
 * pager's page requests from it. The first OnDemandLoading request loads the company list with
 * GetListCompaniesModal. After that, every request, the first one included, reads the stored
 * "buscador" value. It then calls GetPaginCompanies for the page at the start index, or
 * SearchtoList for matches of the search text at that index. Later requests do not reload the
 * list, and PageCount is worked out again each time from Records.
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
    public class SfListViewPagingBehaviorModalCompanies : Xamarin.Forms.Behavior<ContentPage>
    {
        public SfListView listView;
        CompaniesVM companyViewModel;
        SfDataPager dataPager;
        /// <summary>
        /// Stays zero until the first request finishes, so GetListCompaniesModal runs only on the
        /// first pass through the handler.
        /// </summary>
        public int count = 0;
        protected override void OnAttachedTo(ContentPage bindable)
        {
            listView = bindable.FindByName<SfListView>("ltvModalCompanies");
            dataPager = bindable.FindByName<SfDataPager>("dataPager");
            companyViewModel = new CompaniesVM();
            listView.BindingContext = companyViewModel;
            dataPager.Source = companyViewModel.Companies;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;

            base.OnAttachedTo(bindable);
        }

        private async void DataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {

            if (count == 0)
            {
                await companyViewModel.GetListCompaniesModal();
            }

            // When the stored value is null or empty, search stays "" and the unfiltered page is
            // shown.
            var search = "";
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }

            if (search == "")
            {
                var dynamicCollection = companyViewModel.GetPaginCompanies(e.StartIndex);
                // Records divided by five, rounded up: 10 records give 2 pages and 11 give 3.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(companyViewModel.Records / 5));
                listView.ItemsSource = dynamicCollection;
                dataPager.AppearanceManager = new CustomAppearance();
            }
            else
            {
                // With search text, the page comes from SearchtoList with the same start index,
                // and no reload is made first.
                var dynamicCollection = companyViewModel.SearchtoList(search, e.StartIndex);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(companyViewModel.Records / 5));
                listView.ItemsSource = dynamicCollection;
                dataPager.AppearanceManager = new CustomAppearance();
            }

            count++;
        }




        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            companyViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
