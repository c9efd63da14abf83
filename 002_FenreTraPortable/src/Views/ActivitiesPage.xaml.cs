/*
 * Binds the page to an ActivityVM, reloads activities each time the page appears, and deletes the
 * activity at the list position named by the tapped image's ClassId.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivitiesPage : ContentPage
    {
        ActivityVM activityVM = new ActivityVM();

        public ActivitiesPage()
        {
            InitializeComponent();
            BindingContext = activityVM;
        }

        private void Delete_Clicked(object sender, EventArgs e)
        {
            var image = (Image)sender;
            var id = image.ClassId;

            // The ItemsSource is round-tripped through JSON to get a typed List<CodeActivity>;
            // ClassId must parse as an integer inside that list's range, or int.Parse or the
            // indexer throws.
            var data = JsonConvert.SerializeObject(ltvActivities.ItemsSource);
            List<CodeActivity> thisList = JsonConvert.DeserializeObject<List<CodeActivity>>(data);

            activityVM.DeleteActivity(thisList[int.Parse(id)]);
         
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first.
            activityVM.GetActivities();
        }
    }
}
