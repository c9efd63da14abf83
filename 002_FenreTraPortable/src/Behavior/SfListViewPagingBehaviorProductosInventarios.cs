/*
 * Pages the "ltvProductsInventories" list through a SyncProductosInventariosVM. Setup in
 * OnAttachedTo is wrapped in a try block, so a failure is only written to the console. The first
 * OnDemandLoading request chooses between loading the product inventory list and loading
 * configuration, depending on Cia_id_rebaja_existencias. Every request then takes the page at the
 * start index from the view model with GetPaginProductos, and the count field makes sure the
 * first-request load happens once.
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
    public class SfListViewPagingBehaviorProductosInventarios : Xamarin.Forms.Behavior<ContentPage>
    {
        public SfListView listView;
        SyncProductosInventariosVM viewModel;
        SfDataPager dataPager;
        /// <summary>
        /// Zero until the first request finishes; it decides whether the handler does the initial
        /// load.
        /// </summary>
        public int count = 0;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            // If a control lookup or any setup step throws, the message goes to the console and
            // base.OnAttachedTo is not reached. The pager handler is then left unsubscribed if the
            // throw came before it was added.
            try
            {
                listView = bindable.FindByName<SfListView>("ltvProductsInventories");
                dataPager = bindable.FindByName<SfDataPager>("dataPager");
                viewModel = new SyncProductosInventariosVM();
                listView.BindingContext = viewModel;
                dataPager.Source = viewModel.Productos;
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
            
            if (count == 0)
            {
                // On the first request only, a set Cia_id_rebaja_existencias loads the product
                // inventory list. When it is null, GetConfiguracion is awaited instead.
                if (viewModel.Cia_id_rebaja_existencias != null)
                {
                    await viewModel.GetListProductosInventarios();
                }
                else
                {
                    await viewModel.GetConfiguracion();
                }               
            }

            // Every request, including the first, then asks the view model for the page at the
            // requested start index.
            var dynamicCollection = viewModel.GetPaginProductos(e.StartIndex);
            // Five records a page, rounded up: 6 records give 1.2, so 2 pages.
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(viewModel.Records / 5));
            listView.ItemsSource = dynamicCollection;
            dataPager.AppearanceManager = new CustomAppearance();

            count++;
        }

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            viewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
