/*
 * Binds the XAML-defined view to its own new proforma invoice view model, and closes the topmost
 * popup when the close control is clicked.
 */
using System;
using FenreTra.Portable.ViewModel;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuProforma
    {
        ProformaInvoiceVM proformaVM = new ProformaInvoiceVM();

        public MenuProforma()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this instance's
            // view model.
            BindingContext = proformaVM;
        }

        async void Close_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
