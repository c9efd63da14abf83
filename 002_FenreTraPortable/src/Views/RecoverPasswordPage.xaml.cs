/*
 * Builds a XAML page whose bindings resolve against its own new RecoverVM and whose imgLogo shows
 * Configuracion.logoApp.
 */
using FenreTra.Portable.ViewModel;

using SuaveControls.FloatingActionButton;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecoverPasswordPage : ContentPage
    {
        public RecoverPasswordPage()
        {
            InitializeComponent();
            BindingContext = new RecoverVM();
            // imgLogo exists only after InitializeComponent builds the XAML.
            imgLogo.Source = Configuracion.logoApp;
        }

    }
}
