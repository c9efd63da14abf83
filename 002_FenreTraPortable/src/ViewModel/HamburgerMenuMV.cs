/*
 * Builds the app's side-menu page: the constructor reads the stored company value, fills a fixed
 * list of sixteen menu entries, each pairing a localized title and icon with the page type it
 * opens, and starts with the drawer closed. The home command rebuilds the whole navigation root
 * from a fresh HamburgerMenu, so anything pushed on the current stack is dropped.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Views;
using System.Collections.Generic;
using Xamarin.Forms;
using FenreTra.Portable.MenuItems;
using Plugin.SecureStorage;

namespace FenreTra.Portable.ViewModel
{
    public class HamburgerMenuMV : MasterDetailPage
    {
        /// <summary>
        /// Filled once in the constructor; entries sit in the order page1 through page16 were
        /// added, ending with the logout entry.
        /// </summary>
        public List<MasterPageItem> menuList { get; set; }
        public string cia_id { get; set; }
        /// <summary>
        /// Only writes through this property raise the change notification; assigning cia_id
        /// directly stores the same value silently.
        /// </summary>
        public string Cia_id { get { return cia_id; } set { cia_id = value; OnPropertyChanged("Cia_id"); } }

        bool isvisible;
        /// <summary>
        /// Same pattern: the constructor sets the isvisible field, so its initial false is not
        /// announced to bindings.
        /// </summary>
        public bool Isvisible { get { return isvisible; } set { isvisible = value; OnPropertyChanged("Isvisible"); } }
        public HamburgerMenuMV()
        {
            menuList = new List<MasterPageItem>();
            // The second argument is the fallback, so Cia_id is null when nothing is stored under
            // this key; going through the property also fires the Cia_id notification.
            Cia_id= CrossSecureStorage.Current.GetValue("ciaNombreFCL", null);

            isvisible = false;

            // Created before the menu entries, so the command exists once construction returns; it
            // ignores any command parameter.
            homeCommand = new Command(GotoHome);
            var page1 = new MasterPageItem()
            {
                Title = Languages.Bills,
                Icon = "invoice.png",
                TargetType = typeof(Facturas),
            };

            var page2 = new MasterPageItem()
            {
                Title = Languages.Tickets,
                Icon = "ticket.png",
                TargetType = typeof(TiquetesPage),
            };

            var page3 = new MasterPageItem()
            {
                Title = Languages.Proforma,
                Icon = "quotation.png",
                TargetType = typeof(ProformaInvoicePage),
            };
            var page4 = new MasterPageItem()
            {
                Title = Languages.CreditNote,
                Icon = "notacredito.png",
                TargetType = typeof(CreditNote),
            };
            var page5 = new MasterPageItem()
            {
                Title = Languages.DebitNote,
                Icon = "notadebito.png",
                TargetType = typeof(DebitNotePage),
            };
            var page6 = new MasterPageItem()
            {
                Title = Languages.Receipt,
                Icon = "receipt.png",
                TargetType = typeof(ReceiptPage),
            };

            var page7 = new MasterPageItem()
            {
                Title = Languages.Reports,
                Icon = "reportes.png",
                TargetType = typeof(CategoryReportsPage),
            };

            var page8 = new MasterPageItem()
            {
                Title = Languages.Customers,
                Icon = "clientes.png",
                TargetType = typeof(VerClientes),
            };

            var page9 = new MasterPageItem()
            {
                Title = Languages.Products,
                Icon = "productos.png",
                TargetType = typeof(MantenimientoProductos),
            };

            var page10 = new MasterPageItem()
            {
                Title = Languages.Prices,
                Icon = "prices.png",
                TargetType = typeof(PricesPage),
            };

            var page11 = new MasterPageItem()
            {
                Title = Languages.Companies,
                Icon = "companies.png",
                TargetType = typeof(CompaniesPage),
            };


            var page12 = new MasterPageItem()
            {
                Title = Languages.Settings,
                Icon = "settings.png",
                TargetType = typeof(SettingsPage),
            };

            var page13 = new MasterPageItem()
            {
                Title = Languages.Guides,
                Icon = "guides.png",
                TargetType = typeof(HelpPage),
            };

            var page14 = new MasterPageItem()
            {
                Title = Languages.Help,
                Icon = "help.png",
                TargetType = typeof(PreguntasFrecuentesPage),
            };

            var page15 = new MasterPageItem()
            {
                Title = Languages.About,
                Icon = "information.png",
                TargetType = typeof(AboutPage),
            };

            // Logging out is just another navigation entry whose target is LoginPage.
            var page16 = new MasterPageItem()
            {
                Title = Languages.Logout,
                Icon = "logout.png",
                TargetType = typeof(LoginPage),
            };



            // Add order fixes each entry's index: page1 is index 0 and page16, the logout entry,
            // is index 15.
            menuList.Add(page1);
            menuList.Add(page2);
            menuList.Add(page3);
            menuList.Add(page4);
            menuList.Add(page5);
            menuList.Add(page6);
            menuList.Add(page7);
            menuList.Add(page8);
            menuList.Add(page9);
            menuList.Add(page10);
            menuList.Add(page11);
            menuList.Add(page12);
            menuList.Add(page13);
            menuList.Add(page14);
            menuList.Add(page15);
            menuList.Add(page16);

            // Keeps the master pane hidden so the page opens on its detail view.
            IsPresented = false;

        }
        public Command homeCommand { get; set; }

        void GotoHome()
        {
            // Replaces MainPage instead of pushing, so back navigation cannot return to the
            // previous stack.
            Application.Current.MainPage = new NavigationPage(new HamburgerMenu());
        }

        
    }
}
