using Xamarin.Forms;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;

namespace FenreTra.Portable.Views
{
    public partial class EditarCliente : ContentPage
    {
        /// <summary>
        /// This constructor sets no BindingContext, so the page's bindings resolve only after one
        /// is assigned to the page.
        /// </summary>
        public EditarCliente()
        {
            // Builds the XAML controls; exonerationPicker stays null until this has run.
            InitializeComponent();
        }
    }
}
