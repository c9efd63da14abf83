/*
 * Code-behind for a light theme whose constructor loads its XAML content through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Themes
{
    public partial class BelsaliaLightTheme
    {
        public BelsaliaLightTheme()
        {
            InitializeComponent();
        }
    }
}
