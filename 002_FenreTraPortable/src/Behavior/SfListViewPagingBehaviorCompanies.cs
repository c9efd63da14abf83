/*
 * Binds the page's company list and data pager to a new CompaniesVM. The full company list is
 * fetched once, and later pages are cut from it. The first OnDemandLoading call awaits
 * GetListCompanies. Every call then reads the "buscador" search text from secure storage and takes
 * either a plain page or a filtered page for the start index, then updates the page count and the
 * list. The count field tracks how many loads have run and is shared across calls.
 */
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using System;

namespace FenreTra.Portable.Behavior
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class SfListViewPagingBehaviorCompanies : Behavior<ContentPage>
    {
       public SfListView listView;
        CompaniesVM companyViewModel;
        Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            // The page must contain ltvCompanies and dataPager; otherwise the next lines throw.
            listView = bindable.FindByName<SfListView>("ltvCompanies");
            dataPager = bindable.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>("dataPager");
            companyViewModel = new CompaniesVM();

            listView.BindingContext = companyViewModel;
            dataPager.Source = companyViewModel.Companies;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;
            base.OnAttachedTo(bindable);
        }

        /// <summary>
        /// This counts completed loads; only while it is 0 does the handler fetch the full list
        /// first.
        /// </summary>
        public int count = 0;
        private async void DataPager_OnDemandLoading(object sender, Syncfusion.SfDataGrid.XForms.DataPager.OnDemandLoadingEventArgs e)
        {
            if (count == 0)
            {
                await companyViewModel.GetListCompanies();
            }

            string search = "";
            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("buscador")))
            {
                search = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("buscador");
            }

            // An empty search gives a plain page from GetPaginCompanies; otherwise SearchtoList
            // filters by the text. Neither call is awaited, and neither is passed the page size.
            if (search == "")
            {
                var itemsCompanies = companyViewModel.GetPaginCompanies(e.StartIndex);
                // Records is divided by a fixed 5 and rounded up; for example, 7 companies give 2
                // pages.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(companyViewModel.Records / 5));
                listView.ItemsSource = itemsCompanies;
                dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
            }
            else
            {
                var itemsCompanies = companyViewModel.SearchtoList(search, e.StartIndex);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(companyViewModel.Records / 5));
                listView.ItemsSource = itemsCompanies;
                dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
            }
            // The counter goes up after every load, so later loads skip the GetListCompanies
            // fetch.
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
