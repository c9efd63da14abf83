/*
 * Shows one document in a popup whose XAML bindings read a view model built from that document,
 * and the close handler removes the topmost popup.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailReceiptPage : PopupPage
    {
        public DetailReceiptPage(Document document)
        {
            InitializeComponent();
            // This is set after InitializeComponent so the elements created from XAML inherit this
            // context.
            BindingContext = new DetailReceiptVM(document);
        }

        private async void Close_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
