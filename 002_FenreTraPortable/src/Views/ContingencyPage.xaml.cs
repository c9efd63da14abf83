/*
 * A popup page that binds to a new view model, closes itself from a button and opens its two
 * pickers when their surrounding elements are tapped.
 */
using System;
using FenreTra.Portable.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContingencyPage : PopupPage
    {
        public ContingencyPage()
        {
            InitializeComponent();
            // Each page instance builds its own view model when it is constructed.
            BindingContext = new ContingencyVM();
        }
        private async void Close_Clicked(object sender, EventArgs e)
        {
            // Removes this page from the popup stack, not from the regular navigation stack.
            await Navigation.PopPopupAsync();
        }
        private void Picker_Tapped(object sender, EventArgs e)
        {
            // Focusing a Xamarin.Forms picker opens its selection list, so a tap on the
            // surrounding element acts like a tap on the picker.
            typePicker.Focus();
        }
        private void CodePicker_Tapped(object sender, EventArgs e)
        {
            codePicker.Focus();
        }
    }
}
