/*
 * Paints the data pager's numeric buttons, both the selected background and the button text, with
 * the hex color held in Configuracion.principalColorHex.
 */
using Syncfusion.SfDataGrid.XForms.DataPager;
using Xamarin.Forms;

namespace FenreTra.Portable.DataPagerColor
{
    public class CustomAppearance : AppearanceManager
    {
        public override Color GetNumericButtonSelectionBackgroundColor()
        {
            // The hex string is parsed again on every call.
            return Color.FromHex(Configuracion.principalColorHex);
        }

        public override Color GetNumericButtonForegroundColor()
        {
            return Color.FromHex(Configuracion.principalColorHex);
        }
    }
}
