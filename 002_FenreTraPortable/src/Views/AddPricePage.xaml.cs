/*
 * Shows a popup bound to an AddPriceVM, built from the given price or with no argument when none
 * is passed; its close handler pops it off the popup navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPricePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private AddPriceVM addPriceVM;

        public AddPricePage (Prices price = null)
		{
			InitializeComponent ();
            if (price == null)
            {
                addPriceVM = new AddPriceVM();
            }
            else
            {
                addPriceVM = new AddPriceVM(price);
            }
            BindingContext = addPriceVM;


        }

        private async void Close_Clicked(Object sender, EventArgs e)
        {
            // The handler is async void, so its caller does not wait for this pop to finish.
            await Navigation.PopPopupAsync();

        }
    }
}
