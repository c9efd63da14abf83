// Stands in for SuaveControls' FloatingActionButton: a Button with its own ButtonColor.
using Xamarin.Forms;

namespace SuaveControls.Views
{
    public class FloatingActionButton : Button
    {
        public static readonly BindableProperty ButtonColorProperty = BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(FloatingActionButton), Color.Default);

        public Color ButtonColor
        {
            get { return (Color)GetValue(ButtonColorProperty); }
            set { SetValue(ButtonColorProperty, value); }
        }
    }
}

namespace SuaveControls.FloatingActionButton
{
    // The app only imports this namespace.
    static class NamespaceMarker
    {
    }
}
