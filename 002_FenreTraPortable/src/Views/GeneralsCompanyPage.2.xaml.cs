using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralsCompanyPage : ContentPage
    {
        public GeneralsCompanyPage()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
