/*
 * Binds the page's customer list and data pager to a new ClientesVM and loads customer pages on
 * demand. Attaching finds ltvCustomers and dataPager by name, sets the view model as their source,
 * and subscribes to OnDemandLoading. Each request takes the "buscador" text from secure storage as
 * a filter, awaits the slice for the pager's start index and page size, and then updates the page
 * count and the list items. Detaching clears the references.
 */
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using System;

namespace FenreTra.Portable.Behavior
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class SfListViewPagingBehaviorCliente : Behavior<ContentPage>
    {
       public SfListView listView;
        ClientesVM custumerViewModel;
        Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            // Both controls must exist under these names, or the following lines throw.
            listView = bindable.FindByName<SfListView>("ltvCustomers");
            dataPager = bindable.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>("dataPager");
            custumerViewModel = new ClientesVM();

            listView.BindingContext = custumerViewModel;

            dataPager.Source = custumerViewModel.Customers;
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

            var items = await custumerViewModel.GetCustomersPaging(search, e.PageSize, e.StartIndex);
            // Records is divided by a fixed 5 and rounded up; for example, 6 records give 2 pages.
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(custumerViewModel.Records / 5));
            listView.ItemsSource = items;
            dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
        }

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            custumerViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
