/*
 * Light theme code-behind: the constructor loads the XAML-defined content through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Themes
{
    public partial class CyvilorLightTheme
    {
        public CyvilorLightTheme()
        {
            InitializeComponent();
        }
    }
}
