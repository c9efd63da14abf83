// Stands in for Rg.Plugins.Popup's PopupPage: a ContentPage shown above the app by PopupNavigation.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
