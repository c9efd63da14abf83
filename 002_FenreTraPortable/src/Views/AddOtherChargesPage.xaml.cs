/*
 * Popup page for entering other charges, bound to a new OtherChargesVM created with each page; the
 * tap handlers move focus to their named pickers, and the close handler removes the top popup from
 * the popup stack.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using FenreTra.Portable.ViewModel;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddOtherChargesPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AddOtherChargesPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML-built controls exist when the bindings
            // attach.
            BindingContext = new OtherChargesVM();
        }
        async void Close_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        void Picker_Tapped(object sender, EventArgs e)
        {
            // Giving a Picker focus usually opens its choice list.
            otherchargesPicker.Focus();
        }

        void IdPicker_Tapped(object sender, EventArgs e)
        {
            idPickerTipoId.Focus();
        }
    }
}
