/*
 * Displays a popup page bound to a new PrintPageVM, and dismisses itself when its close control is
 * clicked.
 */
using System;
using FenreTra.Portable.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static FenreTra.Portable.Helpers.Constants;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintPage : PopupPage
    {
        public PrintPage(object data = null)
        {
            InitializeComponent();
            BindingContext = new PrintPageVM();
        }
        async void Close_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost popup off the popup stack, which is this page when it was the last
            // one pushed.
            await Navigation.PopPopupAsync();
        }
    }
}
