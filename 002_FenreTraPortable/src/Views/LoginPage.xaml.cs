/*
 * Code-behind for the login page: InitializeComponent must run first to create imgLogo; then a new
 * LoginVM is bound and the logo comes from Configuracion.
 */
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = new LoginVM();
            imgLogo.Source = Configuracion.logoApp;
        }
    }
}
