/*
 * Binds the page's customer list and Syncfusion data pager to a new DocumentAddCustomerVM and
 * loads pages on demand. Attaching looks up both controls by name, points them at the view model,
 * and subscribes to OnDemandLoading. Each page request reads the shared "buscador" search text
 * from secure storage, fetches that slice, and pushes the items and page count back to the
 * controls. Detaching drops the references.
 */
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using System;

namespace FenreTra.Portable.Behavior
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class SfListViewPagingBehavior : Behavior<ContentPage>
    {
        SfListView listView;
        DocumentAddCustomerVM CustomerViewModel;
        Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            // The page must declare these x:Name values; a missing control comes back null, and
            // the next lines throw.
            listView = bindable.FindByName<SfListView>("ltvCustomers");
            dataPager = bindable.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>("dataPager");
            CustomerViewModel = new DocumentAddCustomerVM();

            listView.BindingContext = CustomerViewModel;
            dataPager.Source = CustomerViewModel.Customers;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;
            base.OnAttachedTo(bindable);
        }

        private async void DataPager_OnDemandLoading(object sender, Syncfusion.SfDataGrid.XForms.DataPager.OnDemandLoadingEventArgs e)
        {
            string search = "";
            // If the key is missing or empty, search stays "", so an unfiltered page is requested.
            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("buscador")))
            {
                search = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("buscador");
            }

            var items = await CustomerViewModel.GetCustomersPaging(search, e.PageSize, e.StartIndex);
            // Records is a decimal here, so 12 records give 12 / 5 = 2.4, which rounds up to 3
            // pages; the divisor of 5 is fixed.
            dataPager.PageCount = decimal.ToInt32(Math.Ceiling(CustomerViewModel.Records / 5));
            listView.ItemsSource = items;
            // A fresh appearance manager is assigned on every load so the pager buttons keep the
            // configured color.
            dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
        }

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            CustomerViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
