/*
 * Builds the app's master-detail menu and picks the first detail page from values in secure
 * storage. When the stored "LastDate" is missing, unparsable or not today, the plan days, client
 * status and document count may route the detail to an account-status alert. Otherwise the stored
 * "principalPage" and "namePage" choose the start page. Selecting a menu item then either swaps
 * the whole app to login or creates the item's target page as the new detail.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.MenuItems;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Newtonsoft.Json;
using FenreTra.Portable.Models;
namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HamburgerMenu : MasterDetailPage
    {
        public HamburgerMenu()
        {
            InitializeComponent();
            // ShowMenu casts BindingContext to HamburgerMenuMV, so it must be set before ShowMenu
            // runs.
            BindingContext = new HamburgerMenuMV();
            imgMenu.Source = Configuracion.iconClaroApp;
            ShowMenu();
        }

        public void ShowMenu()
        {
            navigationDrawerList.ItemsSource = ( (HamburgerMenuMV)BindingContext ).menuList;
            DateTime dateNow = DateTime.Now;
            string lastDate = CrossSecureStorage.Current.GetValue("LastDate");
            DateTime lastDateRequest = DateTime.Now;
            // True when LastDate is empty, fails to parse, or falls on another calendar day; an
            // empty value short-circuits before parsing.
            if (!(!string.IsNullOrEmpty(lastDate) && DateTime.TryParse(lastDate, out lastDateRequest)) || lastDateRequest.Date != dateNow.Date)
            {
                string planDiasVigencia = CrossSecureStorage.Current.GetValue("planDiasVigencia");
                string sClienteEstado = CrossSecureStorage.Current.GetValue("cVigente");
                // An empty value becomes 0, which lands in the 0–7 range and shows alert 1; a
                // non-numeric value makes long.Parse throw.
                long dias = string.IsNullOrEmpty(planDiasVigencia) ? 0 : long.Parse(planDiasVigencia);
                var CountDocument = JsonConvert.DeserializeObject<Reply<int>>(CrossSecureStorage.Current.GetValue("CountDocument"));

                // Checks run in priority order: for example, 3 days left shows alert 1 even when
                // cVigente is "False", while -2 days falls through to the client-status check.
                if (dias <= 7 && dias >= 0)
                {
                    Detail = new NavigationPage(new AlertEstadoCuentaPage(1));
                }
                else if (sClienteEstado == "False")
                {
                    Detail = new NavigationPage(new AlertEstadoCuentaPage(2));
                }
                else if (CountDocument.Obj < 25)
                {
                    Detail = new NavigationPage(new AlertEstadoCuentaPage(3));
                }
                else
                {
                    GoPrincipal();
                }
            }
            else
            {
                GoPrincipal();
            }
        }

        public void GoPrincipal()
        {
            // The checks run one after another, so a matching namePage of "Proformas" or "Recibos"
            // overrides principalPage; if nothing matches, Detail is left as it was.
            if (CrossSecureStorage.Current.GetValue("principalPage") == "Facturas")
                Detail = new NavigationPage(new Facturas());
            if (CrossSecureStorage.Current.GetValue("principalPage") == "Tiquetes")
                Detail = new NavigationPage(new TiquetesPage());
            if (CrossSecureStorage.Current.GetValue("principalPage") == "Proformas")
                Detail = new NavigationPage(new ProformaInvoicePage());

            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("namePage")))
            {
                if (CrossSecureStorage.Current.GetValue("namePage") == "Proformas")
                    Detail = new NavigationPage(new ProformaInvoicePage());
                if (CrossSecureStorage.Current.GetValue("namePage") == "Recibos")
                    Detail = new NavigationPage(new ReceiptPage());
            }

        }



        //To Redirect to a specific page,  
        public void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedItem = e.SelectedItem as MasterPageItem;
                Type page = selectedItem.TargetType;
                // Logout is detected by icon file name, and it replaces the whole app root rather
                // than the detail.
                if (selectedItem.Icon == "logout.png")
                {
                    App.Current.MainPage = new NavigationPage(new LoginPage());
                }
                else
                {
                    // TargetType needs a parameterless constructor and must derive from Page; any
                    // failure is caught below and only logged, so the detail stays as it was.
                    Detail = new NavigationPage((Page)Activator.CreateInstance(page));
                    IsPresented = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }
    }
}
