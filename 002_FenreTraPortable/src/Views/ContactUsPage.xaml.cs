/*
 * Xamarin.Forms page whose constructor only loads its layout from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContentPage
    {
        public ContactUsPage()
        {
            // Creates the controls declared in XAML, so any code that uses them must come after
            // this call.
            InitializeComponent();

        }

    }

}
