/*
 * Shows a popup bound to an AdvancedVM built from the given type, removes the "Documents"
 * secure-storage key each time it is constructed, and closes itself when the close button is
 * clicked.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        AdvancedVM advancedVM;
        public AdvancedPage(string type)
        {
            advancedVM = new AdvancedVM(type);
            InitializeComponent();
            BindingContext = advancedVM;

            // This runs on every construction, so any stored "Documents" value is gone once the
            // page opens.
            CrossSecureStorage.Current.DeleteKey("Documents");
        }

        async void Close_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost popup, which closes this page only while it is on top.
            await Navigation.PopPopupAsync();
        }
    }
}
