/*
 * Builds a tabbed company page whose view model Title follows the selected tab, and appends an
 * inventories tab only when the server confirms inventories for the stored company. The
 * constructor starts that check without awaiting it, so the tab can appear after the page is
 * already shown.
 */
using FenreTra.Portable.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyTabbedPage : TabbedPage
    {
        CompanyTabbedPageVM vm = new CompanyTabbedPageVM();
        public CompanyTabbedPage ()
		{
			InitializeComponent ();
            BindingContext = vm;
            SelectedTabColor = Color.FromHex (Configuracion.complementaryColorHex);
            UnselectedTabColor = Color.White;
            // Runs as async void, so any failure must be handled inside the method, which catches
            // it.
            mostrarInventariosOpcion();
        }

        async void mostrarInventariosOpcion(){
            using (Acr.UserDialogs.UserDialogs.Instance.Loading(Helpers.Languages.Loading))
            {
                try
                {
                    // long.Parse throws on a missing or non-numeric stored id; the catch below
                    // turns that into an error alert.
                    Models.Company cia = new Models.Company { Cia_id = long.Parse(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("ciaFCL")), Token = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("tokenFCL") };
                    var res = await cia.GetConfirmacionInventarios();
                    // When the result is false, the page keeps only its declared tabs.
                    if (res.Obj)
                    {
                        InventoriesPage inventarioss = new InventoriesPage();
                        this.Children.Add(inventarioss);
                    }
                }
                catch (Exception)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Helpers.Languages.Error, Helpers.Languages.ErrorMessage, Helpers.Languages.Accept);
                }
            }
        }

        private void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            try
            {
                var currentPage = CurrentPage;
                if (currentPage != null)
                {
                    // Any exception here is swallowed, so the title stays unchanged.
                    vm.Title = currentPage.Title;                   
                }                  
            }
            catch (Exception)
            {
            }
        }
    }
}
