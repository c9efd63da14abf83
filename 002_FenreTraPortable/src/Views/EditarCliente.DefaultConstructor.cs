using Xamarin.Forms;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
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
        /// With no customer given, the page binds to a ClientesVM for a new customer.
        /// </summary>
        public EditarCliente()
        {
            // Builds the XAML controls; exonerationPicker stays null until this has run.
            InitializeComponent();
            clientesVM = new ClientesVM();
            BindingContext = clientesVM;
        }
    }
}
