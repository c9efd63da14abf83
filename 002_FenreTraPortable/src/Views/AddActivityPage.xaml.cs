/*
 * Shows a searchable, paged list of activities and hands a tapped activity to the view model to be
 * added. Each search change stores the lowercased text in secure storage under "buscador", then
 * reloads the first page of five items. After each load, the pager's page count and the list
 * height are set from the view model.
 */
using System;
using Syncfusion.ListView.XForms;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using FenreTra.Portable.DataPagerColor;
using Plugin.SecureStorage;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddActivityPage : ContentPage
    {
        /// <summary>
        /// One view model instance serves as the binding context, the source of paged queries and
        /// the target of added activities.
        /// </summary>
        private ActivityVM activityAddVM = new ActivityVM();
        public AddActivityPage()
        {
            InitializeComponent();
            BindingContext = activityAddVM;
            ltvActivitiesAdd.SelectionController = new SelectionControllerExt(ltvActivitiesAdd);
            // Removes any search term left under "buscador" before the user types.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }
        public async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar button = (SearchBar)sender;
            // A null text is stored as an empty string, and it is stored before the query runs.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Whitespace-only input is cleared so the box shows empty.
                button.Text = "";
                // An empty filter with page size 5 and offset 0 loads the unfiltered first page.
                var activityAdd = await activityAddVM.GetActivitiesPaging("", 5, 0);

                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(activityAddVM.Records / 5));
                // The list height comes from the view model after the query has finished.
                ltvActivitiesAdd.HeightRequest = activityAddVM.HeightAdd;
                ltvActivitiesAdd.ItemsSource = activityAdd;
            }
            else
            {
                var activityAdd = await activityAddVM.GetActivitiesPaging(e.NewTextValue.ToLower(), 5, 0);

                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(activityAddVM.Records / 5));
                ltvActivitiesAdd.HeightRequest = activityAddVM.HeightAdd;
                ltvActivitiesAdd.ItemsSource = activityAdd;
            }
        }

        private void ltvActivitiesAdd_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            CodeActivity entry = new CodeActivity();
            entry = (CodeActivity)e.ItemData;
            // The tapped row's data object is passed as is to the view model.
            activityAddVM.AddActivity(entry);
        }
    }
}
