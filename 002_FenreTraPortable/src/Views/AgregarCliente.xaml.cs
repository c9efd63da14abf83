/*
 * Loads the clients for the stored company and token into the page's pager, and binds the page to
 * an invoice-creation view model.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Syncfusion.SfDataGrid.XForms;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AgregarCliente : ContentPage
    {
        public List<Cliente> clientes { get; set; }

        public AgregarCliente ()
		{
            clientes = new List<Cliente>();
            InitializeComponent ();
            // CargarClientes is async void, so the constructor goes on and sets the BindingContext
            // before the clients arrive.
            CargarClientes();
            this.BindingContext = new CrearFacturaVM();
        }

        public async void CargarClientes()
        {
            Cliente client = new Cliente()
            {
                Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL", null)),
                Token = CrossSecureStorage.Current.GetValue("tokenFCL", null)
            };
            // Replaces the list with a new one, and only then points the pager at it.
            clientes = new List<Cliente>(await client.GetClientes());
            dataPager.Source = clientes;
        }

        private void Datagrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            var source = e.AddedItems;
        }
    }
    
}
