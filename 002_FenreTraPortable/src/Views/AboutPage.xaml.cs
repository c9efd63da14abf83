/*
 * Code-behind for the about page: InitializeComponent must run first to create imgLogo; then a new
 * AboutVM is bound and the logo comes from Configuracion.
 */
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            BindingContext = new AboutVM();
            imgLogo.Source = Configuracion.logoApp;
        }
    }
}
