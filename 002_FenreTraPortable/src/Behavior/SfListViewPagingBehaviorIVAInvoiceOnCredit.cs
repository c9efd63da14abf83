/*
 * Connects a content page's invoice list and data pager to one SelectIVAInvoiceOnCreditVM, and
 * fills the list one page at a time. OnAttachedTo finds both controls by name, creates the view
 * model and subscribes to the pager's OnDemandLoading event. On each page request, the handler
 * reloads invoices from the view model. The load is filtered by the stored "buscador" value when
 * that value is not empty, and the page starting at the requested index goes into the list.
 * OnDetachingFrom drops the three references.
 */
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using System;
using Xamarin.Forms;

namespace FenreTra.Portable.Behavior
{
    /// <summary>
    /// Preserve with AllMembers stops the Xamarin linker from removing members that are reached
    /// only through XAML or at run time, such as these overrides.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    class SfListViewPagingBehaviorIVAInvoiceOnCredit : Xamarin.Forms.Behavior<ContentPage>
    {
        SfListView listView;
        SelectIVAInvoiceOnCreditVM VM;
        SfDataPager dataPager;
        /// <summary>
        /// Counts the page requests that have finished. Only while it is zero does the handler run
        /// the extra unfiltered load before it checks the search text.
        /// </summary>
        public int count = 0;
        protected override void OnAttachedTo(ContentPage bindable)
        {
            listView = bindable.FindByName<SfListView>("ltvInvoiceIVA");
            dataPager = bindable.FindByName<SfDataPager>("dataPager");
            VM = new SelectIVAInvoiceOnCreditVM();
            listView.BindingContext = VM;
            dataPager.Source = VM.Invoices;
            dataPager.OnDemandLoading += DataPager_OnDemandLoading;

            base.OnAttachedTo(bindable);
        }

        private async void DataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            if (count == 0)
            {
               
                await VM.GetListInvoices("");
            }


            // A null or empty stored value leaves search as "", which selects the unfiltered
            // branch.
            var search = "";
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }

            if (search == "")
            {
               

                await VM.GetListInvoices("");
                var dynamicCollection = VM.GetPaginInvoices(e.StartIndex);
                // The page count uses five records a page and rounds up: 12 records give 12 / 5 =
                // 2.4, so 3 pages.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(VM.Records / 5));
                listView.ItemsSource = dynamicCollection;
                dataPager.AppearanceManager = new CustomAppearance();
            }
            else
            {
               
                await VM.GetListInvoices(search);
                var dynamicCollection = VM.GetPaginInvoices(e.StartIndex);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(VM.Records / 5));
                listView.ItemsSource = dynamicCollection;
                dataPager.AppearanceManager = new CustomAppearance();

                
            }

            count++;
        }




        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            VM = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
