/*
 * Shows a popup whose bindings come from a view model built from a name and a callback, and pops
 * itself off the popup stack when the close button fires.
 */
using System;
using FenreTra.Portable.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailDocumentPage : PopupPage
    {
        
 	    /// <summary>
 	    /// The callback goes straight to the view model; this page never invokes it.
 	    /// </summary>
 	    public DetailDocumentPage (string name, Action reversed)
		{
			InitializeComponent ();
            BindingContext = new DetailDocumentVM(name, reversed);
		}

        
        private async void Close_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
