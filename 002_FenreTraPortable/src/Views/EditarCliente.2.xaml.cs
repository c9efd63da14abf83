using Xamarin.Forms;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Services;
using FenreTra.Portable.Enums;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;
using ControlesCustomizados.Services;
using Xamarin.Essentials;
using FenreTra.Portable.ViewModels;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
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
