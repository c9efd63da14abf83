/*
 * Lists providers from the bound view model, reloading the list and pager when the search text
 * changes and passing a tapped provider to the view model. The search text is kept in secure
 * storage under "buscador", which the constructor clears.
 */
using System;
using System.Net.NetworkInformation;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.DataPagerColor;
using Acr.UserDialogs;
using Plugin.SecureStorage;
using System.Collections.ObjectModel;
using Syncfusion.SfDataGrid.XForms.DataPager;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProviderPage : ContentPage
    {
        private ProviderVM vm = new ProviderVM();

        public ProviderPage()
        {
            InitializeComponent();
            BindingContext = vm;
            ltvProvider.SelectionController = new SelectionControllerExt(ltvProvider);
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        public void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            CrossSecureStorage.Current.SetValue("buscador",e.NewTextValue);
            var entrySearch = (SearchBar)sender;
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Whitespace-only text is reset to empty and searched as "".
                entrySearch.Text = "";
                buscarProveedores("");
            }
            else
            {
                // Non-empty text is lowercased before searching.
                this.buscarProveedores(e.NewTextValue.ToLower());
            }
        }

        private async void ListView_ItemTappedEventArgs(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            Proveedor prov = (Proveedor) e.ItemData;
            vm.SaveProvider(prov);
        }

        private async void buscarProveedores(string buscar)
        {
            // Fetches the first page only: five items from offset zero.
            ObservableCollection<Proveedor> prov = await vm.GetProveedoresPaging(buscar, 5, 0);
            // Decimal division keeps the remainder so Ceiling rounds up, e.g. 12 records gives
            // 2.4, so 3 pages.
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(vm.Records / (Decimal)5));
            ltvProvider.ItemsSource = prov;
        }
    }
}
