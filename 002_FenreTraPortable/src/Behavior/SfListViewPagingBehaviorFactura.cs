/*
 * Binds the page's invoice list and data pager to a new FacturasVM and loads invoice pages on
 * demand. Attaching finds lstFacturas and dataPager by name and subscribes to OnDemandLoading.
 * Each request reads the "buscador" search text from secure storage. Without text, the handler
 * awaits GetFacturasPaging and then takes the page from GetPaginInvonces. With text, it calls
 * SearchtoList. Both paths then set the page count from Registros and assign the list items.
 */
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using System;

namespace FenreTra.Portable.Behavior
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    class SfListViewPagingBehaviorFactura : Behavior<ContentPage>
    {
        SfListView listView;
        FacturasVM FacturaViewModel;
        Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            // Both names must exist on the page, or the following lines throw.
            listView = bindable.FindByName<SfListView>("lstFacturas");
            dataPager = bindable.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>("dataPager");
            FacturaViewModel = new FacturasVM();

            listView.BindingContext = FacturaViewModel;
            dataPager.Source = FacturaViewModel.Facturas;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;
            base.OnAttachedTo(bindable);
        }

        private async void DataPager_OnDemandLoading(object sender, Syncfusion.SfDataGrid.XForms.DataPager.OnDemandLoadingEventArgs e)
        {
            string search = "";
            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("buscador")))
            {
                search = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("buscador");
            }

            if (search == "")
            {
                // The fetch is awaited so GetPaginInvonces reads data for the same start index.
                await FacturaViewModel.GetFacturasPaging(search, e.PageSize, e.StartIndex);
                var itemsFacturas = FacturaViewModel.GetPaginInvonces(e.StartIndex);
                // Registros is divided by a fixed 5 and rounded up; for example, 16 invoices give
                // 4 pages.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(FacturaViewModel.Registros / 5));
                listView.ItemsSource = itemsFacturas;
                dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
            }
            else
            {
                // The search path skips the fetch step and asks SearchtoList for the filtered
                // page.
                var itemsFacturas = FacturaViewModel.SearchtoList(search, e.StartIndex);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(FacturaViewModel.Registros / 5));
                listView.ItemsSource = itemsFacturas;
                dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
            }
        }

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            FacturaViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
