/*
 * Connects the "ltvReports" list and the data pager to a ReportsVM built with an empty string, and
 * shows report pages on request. Unlike the other paging behaviors, this class has no Preserve
 * attribute. It does not read the stored search value and does no asynchronous work. Each
 * OnDemandLoading request takes the page at the start index from GetReportsPagging and works out
 * the page count again from Records.
 */
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using System;
using Xamarin.Forms;

namespace FenreTra.Portable.Behavior
{
    public class SfListViewPagingBehaviorReportes : Xamarin.Forms.Behavior<ContentPage>
    {
        public SfListView listView;
        ReportsVM reportsViewModel;
        SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            listView = bindable.FindByName<SfListView>("ltvReports");
            dataPager = bindable.FindByName<SfDataPager>("dataPager");
            reportsViewModel = new ReportsVM("");
            listView.BindingContext = reportsViewModel;
            dataPager.Source = reportsViewModel.Reports;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;

            base.OnAttachedTo(bindable);
        }

        /// <summary>
        /// Synchronous handler: the page for the start index comes straight back from the view
        /// model, and no load or search step runs first.
        /// </summary>
        private void DataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {                      
            var dynamicCollection = reportsViewModel.GetReportsPagging(e.StartIndex);
            // Five records a page, rounded up: 3 records give 0.6, so 1 page. Zero records give 0
            // pages.
            dataPager.PageCount =Convert.ToInt32(Math.Ceiling(reportsViewModel.Records / 5));
            listView.ItemsSource = dynamicCollection;
            dataPager.AppearanceManager = new CustomAppearance();
        }

            


        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            reportsViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
