/*
 * Binds the page's debit note list and data pager to a new DebitNoteVM and fills pages on demand.
 * Attaching finds ltvDebitNote and dataPager by name and subscribes to OnDemandLoading. Each
 * request reads the "buscador" search text from secure storage. With no text, the handler awaits
 * GetDocumentPaging and then reads the page with GetPaginDocument. With text, it calls
 * SearchtoList. Both paths then update the page count from Records and set the list items.
 */
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using System;

namespace FenreTra.Portable.Behavior
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class SfListViewPagingBehaviorDocument : Behavior<ContentPage>
    {
       public SfListView listView;
        DebitNoteVM debitNoteViewModel;
        Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            // The page must declare ltvDebitNote and dataPager, or the following lines throw.
            listView = bindable.FindByName<SfListView>("ltvDebitNote");
            dataPager = bindable.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>("dataPager");
            debitNoteViewModel = new DebitNoteVM();

            listView.BindingContext = debitNoteViewModel;
            dataPager.Source = debitNoteViewModel.DebitNote;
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
                // The await makes GetPaginDocument run only after the fetch for this start index
                // completes.
                await debitNoteViewModel.GetDocumentPaging(search, e.PageSize, e.StartIndex);
                var itemsDocument = debitNoteViewModel.GetPaginDocument(e.StartIndex);
                // Records is divided by a fixed 5 and rounded up; for example, 10 notes give
                // exactly 2 pages.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(debitNoteViewModel.Records / 5));
                listView.ItemsSource = itemsDocument;
                dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
            }
            else
            {
                // A search skips the GetDocumentPaging step and takes the filtered page for
                // StartIndex directly.
                var itemsDocument = debitNoteViewModel.SearchtoList(search, e.StartIndex);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(debitNoteViewModel.Records / 5));
                listView.ItemsSource = itemsDocument;
                dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
            }
        }

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            debitNoteViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
