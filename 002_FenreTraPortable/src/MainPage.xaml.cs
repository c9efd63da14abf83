/*
 * Content page whose constructor loads its XAML layout.
 */
using Xamarin.Forms;

namespace FenreTra.Portable
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
