/*
 * Binds the page's activity list and data pager to a new ActivityVM and loads activities page by
 * page on demand. Attaching finds ltvActivitiesAdd and dataPager by name and subscribes to
 * OnDemandLoading. Each request takes the "buscador" search text from secure storage, fetches the
 * slice from the view model, then sets the page count, the list height and the items. Detaching
 * clears the references.
 */
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using System;

namespace FenreTra.Portable.Behavior
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class SfListViewPagingBehaviorActivity : Behavior<ContentPage>
    {
       public SfListView listView;
        ActivityVM activityViewModel;
        Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            // Both names must exist on the page, or the lines that use them throw.
            listView = bindable.FindByName<SfListView>("ltvActivitiesAdd");
            dataPager = bindable.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>("dataPager");
            activityViewModel = new ActivityVM();

            listView.BindingContext = activityViewModel;

            dataPager.Source = activityViewModel.ActivitiesAdd;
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

            var items = await activityViewModel.GetActivitiesPaging(search, e.PageSize, e.StartIndex);
            // The page count is Records divided by a fixed 5 and rounded up; for example, 11
            // records give 3 pages.
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(activityViewModel.Records / 5));
            // The list is sized at 70 units per returned row, so a page of 5 items gives a height
            // of 350.
            activityViewModel.Height = items.Count * 70;
            listView.ItemsSource = items;
            dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
        }

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            activityViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
