/*
 * Connects the "ltvProducts" list and the data pager to a MantenimientoProductosVM, and loads each
 * page from it on demand. OnAttachedTo creates the view model, asks it for the inventory
 * configuration, sets it as the list's binding context and subscribes to the pager. Each
 * OnDemandLoading request reads the stored "buscador" value and awaits GetProducts with the text,
 * page size and start index. The returned collection becomes the list's items, and the page count
 * is worked out again from Records.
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
    public class SfListViewPagingBehaviorProductos : Xamarin.Forms.Behavior<ContentPage>
    {        
        public SfListView listView;
        MantenimientoProductosVM productViewModel;        
        SfDataPager dataPager;
        

        protected override void OnAttachedTo(ContentPage bindable)
        {
            listView = bindable.FindByName<SfListView>("ltvProducts");
            dataPager = bindable.FindByName<SfDataPager>("dataPager");
            productViewModel = new MantenimientoProductosVM();
            // The rows show their inventory icon from this instance's AfectaInventarios.
            productViewModel.GetConfiguracionInventarios();
            listView.BindingContext = productViewModel;
            dataPager.Source = productViewModel.Products;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;

            base.OnAttachedTo(bindable);
        }

        private async  void DataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            var search = "";
            // The stored value is read twice, once for the check and once for the assignment. A
            // null or empty value leaves search as "".
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }

            // The search text, page size and start index go with every request, so each page is
            // fetched by the view model itself.
            var dynamicCollection = await productViewModel.GetProducts(search, e.PageSize, e.StartIndex, 100);            
            // Five records a page, rounded up: 23 records give 4.6, so 5 pages.
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(productViewModel.Records / 5));
            listView.ItemsSource = dynamicCollection;
            // Sets the list's binding context to the same view model again after every page
            // change.
            listView.BindingContext = productViewModel;
            dataPager.AppearanceManager = new CustomAppearance();
        }        

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            productViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
