/*
 * Runs a report-generation popup whose controls bind to a GenerateReportsVM built from the given
 * Reports. Each time the page appears, the view model loads its report-type data. Tapping an image
 * focuses one of six pickers, chosen by the image's ClassId. A customer auto-suggest box filters
 * customers through the view model as the user types and stores the chosen customer on it,
 * dropping that choice once the text stops matching its nombre.
 */
using System;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using dotMorten.Xamarin.Forms;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenerateReportsPage : PopupPage
    {
        /// <summary>
        /// Shared by the constructor and the handlers below; it is also the page's binding context.
        /// </summary>
        private GenerateReportsVM advancedReportsVM;
        public GenerateReportsPage(Reports reports)
        {
            this.advancedReportsVM = new GenerateReportsVM(reports);

            InitializeComponent();
            this.BindingContext = this.advancedReportsVM;

        }

        private async void Close_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        private void Picker_Tapped(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if this handler is attached to anything other
            // than an Image.
            Image image = (Image)sender;
            // The ClassId match is exact and case-sensitive, and an unmatched id focuses nothing.
            if (image.ClassId == "coin")
            {
                coinPicker.Focus();
            }
            if (image.ClassId == "customer")
            {
                this.customerPicker.Focus();
            }
            if(image.ClassId == "activity")
            {
                this.activityPicker.Focus();
            }
            if (image.ClassId == "document")
            {
                this.documentPicker.Focus();
            }
            if (image.ClassId == "user")
            {
                this.userPicker.Focus();
            }
            if (image.ClassId == "provider")
            {
                this.providerPicker.Focus();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so reopening the popup reloads the
            // data.
            this.advancedReportsVM.GetDataReportType();
        }

        void SuggestBox_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            // The cast assumes every suggestion item is a Cliente.
            var item = (Cliente)e.SelectedItem;
            this.advancedReportsVM.CustumerSelected = item;
        }

        void SuggestBox_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            // Only get results when it was a user typing, 
            // otherwise assume the value got filled in by TextMemberPath 
            // or the handler for SuggestionChosen.

            AutoSuggestBox suggestBox = (AutoSuggestBox)sender;
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Set the ItemsSource to be your filtered dataset
                var customerYet = this.advancedReportsVM.GetCustumerFilter(suggestBox.Text);
                suggestBox.ItemsSource = customerYet;

                // For example, the user picks a customer and then adds a letter, so the text no
                // longer equals nombre and the selection is cleared rather than left stale.
                if (this.advancedReportsVM.CustumerSelected != null)
                {
                    if (suggestBox.Text != this.advancedReportsVM.CustumerSelected.nombre)
                    {
                        this.advancedReportsVM.CustumerSelected = null;
                    }
                }
            }
        }
    }
}
