/*
 * Code-behind for a XAML-compiled Xamarin.Forms page that adds no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListadoFacturas : ContentPage
    {
        public ListadoFacturas()
        {
            // Without this call, the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
