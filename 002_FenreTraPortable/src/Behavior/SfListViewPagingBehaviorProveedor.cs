/*
 * Connects the "ltvProvider" list and the data pager to a ProviderVM, and fetches each page when
 * it is asked for. Setup in OnAttachedTo runs inside a try block that only writes a failure to the
 * console. Each OnDemandLoading request reads the stored "buscador" value and awaits
 * GetProveedoresPaging with that text, the page size and the start index. It then shows the
 * returned collection and works out the page count again from Records.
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
    class SfListViewPagingBehaviorProveedor : Xamarin.Forms.Behavior<ContentPage>
    {
        SfListView listView;
        ProviderVM ProviderViewModel;
        SfDataPager dataPager;
        protected override void OnAttachedTo(ContentPage bindable)
        {
            // When setup throws, only the message is written out and base.OnAttachedTo is not
            // reached. The pager handler is never added if the throw came before it.
            try
            {
                listView = bindable.FindByName<SfListView>("ltvProvider");
                dataPager = bindable.FindByName<SfDataPager>("dataPager");
                ProviderViewModel = new ProviderVM();
                listView.BindingContext = ProviderViewModel;
                dataPager.Source = ProviderViewModel.ListProviders;
                dataPager.OnDemandLoading += DataPager_OnDemandLoading;

                base.OnAttachedTo(bindable);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.Message);
            }
        }

        private async void DataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            var search = "";
            // A null or empty stored value leaves search as "", and that empty text is passed on
            // to the fetch unchanged.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }

            var dynamicCollection = await ProviderViewModel.GetProveedoresPaging(search, e.PageSize, e.StartIndex);
            // Records is a decimal, so decimal.ToInt32 takes the rounded-up quotient: 9 records
            // give 1.8, so 2 pages.
            dataPager.PageCount = decimal.ToInt32(Math.Ceiling(ProviderViewModel.Records / 5));
            listView.ItemsSource = dynamicCollection;
            dataPager.AppearanceManager = new CustomAppearance();
        }




        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            ProviderViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
