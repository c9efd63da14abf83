/*
 * Popup page built from its compiled XAML markup, with one handler that dismisses the popup.
 */
using System;

using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu2Proforma : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Menu2Proforma()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler is async void so it fits the event handler signature.
        /// </summary>
        async void Close_Clicked(object sender, EventArgs e)
        {
            // Removes the most recently pushed popup from the plugin's popup stack.
            await Navigation.PopPopupAsync();
        }
    }
}
