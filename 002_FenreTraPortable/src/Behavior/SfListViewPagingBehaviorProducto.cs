/*
 * Pages the "ltvProduct" list through a DocumentAddProductVM, fetching each page when the pager
 * asks for it. For every OnDemandLoading request, the handler reads the stored "buscador" value.
 * It then awaits GetProductosPaging with that text and the pager's page size and start index, and
 * shows the collection that comes back. No count or cached list is kept here, so each page request
 * goes back to the view model.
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
    /// <summary>
    /// Preserve with AllMembers keeps the linker from removing members that are reached only at run
    /// time.
    /// </summary>
    [Preserve(AllMembers = true)]
    class SfListViewPagingBehaviorProducto : Xamarin.Forms.Behavior<ContentPage>
    {
        SfListView listView;
        DocumentAddProductVM ProductViewModel;
        SfDataPager dataPager;
        protected override void OnAttachedTo(ContentPage bindable)
        {
            listView = bindable.FindByName<SfListView>("ltvProduct");
            dataPager = bindable.FindByName<SfDataPager>("dataPager");
            ProductViewModel = new DocumentAddProductVM();
            listView.BindingContext = ProductViewModel;
            dataPager.Source = ProductViewModel.Products;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;

            base.OnAttachedTo(bindable);
        }

        private async void DataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            var search = "";
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }

            // An empty search string is passed through unchanged, so the same call serves both
            // filtered and unfiltered pages.
            var dynamicCollection = await ProductViewModel.GetProductosPaging(search, e.PageSize, e.StartIndex);
            // Records is a decimal here, so the rounded-up quotient goes through decimal.ToInt32:
            // 7 records give 1.4, so 2 pages.
            dataPager.PageCount = decimal.ToInt32(Math.Ceiling(ProductViewModel.Records / 5));
            listView.ItemsSource = dynamicCollection;
            listView.BindingContext = ProductViewModel;
            dataPager.AppearanceManager = new CustomAppearance();
        }

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            ProductViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
