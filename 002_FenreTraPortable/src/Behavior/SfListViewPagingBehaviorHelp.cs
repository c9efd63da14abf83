/*
 * Binds the page's video list and data pager to a new HelpVM and loads videos a page at a time.
 * Attaching finds ltvVideos and dataPager by name, sets the view model as their source, and
 * subscribes to OnDemandLoading. Each request reads the "buscador" text from secure storage as a
 * filter, awaits GetVideosPaging for the pager's page size and start index, and then updates the
 * page count and the list. Detaching clears the references.
 */
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using System;

namespace FenreTra.Portable.Behavior
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class SfListViewPagingBehaviorHelp : Behavior<ContentPage>
    {
        public SfListView listView;
        HelpVM helpViewModel;
        Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager dataPager;

        protected override void OnAttachedTo(ContentPage bindable)
        {
            // The page must contain ltvVideos and dataPager, or the next lines throw.
            listView = bindable.FindByName<SfListView>("ltvVideos");
            dataPager = bindable.FindByName<Syncfusion.SfDataGrid.XForms.DataPager.SfDataPager>("dataPager");
            helpViewModel = new HelpVM();

            listView.BindingContext = helpViewModel;
            dataPager.Source = helpViewModel.Videos;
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

            var items = await helpViewModel.GetVideosPaging(search, e.PageSize, e.StartIndex);
            // Records is divided by a fixed 5 and rounded up; for example, 3 videos give 1 page.
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(helpViewModel.Records / 5));
            listView.ItemsSource = items;
            dataPager.AppearanceManager = new DataPagerColor.CustomAppearance();
        }

        protected override void OnDetachingFrom(ContentPage bindable)
        {
            listView = null;
            helpViewModel = null;
            dataPager = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
