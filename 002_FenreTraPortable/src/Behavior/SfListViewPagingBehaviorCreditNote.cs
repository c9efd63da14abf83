/*
 * Binds the page's document list and data pager to a new CreditNoteVM and fills pages on demand.
 * Attaching finds ltvDocuments and dataPager by name and subscribes to OnDemandLoading. Each
 * request reads the "buscador" search text from secure storage. With no text, the handler awaits
 * GetDocumentPaging and then takes the page from GetPaginDocument. With text, it calls
 * SearchtoList directly. Both paths then update the page count from Registros and set the list
 * items.
 */
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using System;

namespace FenreTra.Portable.Behavior
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    class SfListViewPagingBehaviorCreditNote : Behavior<ContentPage>
    {
        SfListView listView;
        CreditNoteVM CreditNoteViewModel;
        Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            // Both names must exist on the page, or the following lines throw.
            listView = bindable.FindByName<SfListView>("ltvDocuments");
            dataPager = bindable.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>("dataPager");
            CreditNoteViewModel = new CreditNoteVM();

            listView.BindingContext = CreditNoteViewModel;
            dataPager.Source = CreditNoteViewModel.CreditNote;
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
                // The fetch must finish before GetPaginDocument reads the page for the same start
                // index.
                await CreditNoteViewModel.GetDocumentPaging(search, e.PageSize, e.StartIndex);
                var itemsDocument = CreditNoteViewModel.GetPaginDocument(e.StartIndex);
                // Registros is divided by a fixed 5 and rounded up; for example, 9 documents give
                // 2 pages.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(CreditNoteViewModel.Registros / 5));
                listView.ItemsSource = itemsDocument;
                dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
            }
            else
            {
                // The search path skips the GetDocumentPaging call and asks SearchtoList for the
                // filtered page at StartIndex.
                var itemsDocument = CreditNoteViewModel.SearchtoList(search, e.StartIndex);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(CreditNoteViewModel.Registros / 5));
                listView.ItemsSource = itemsDocument;
                dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
            }
        }

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            CreditNoteViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
