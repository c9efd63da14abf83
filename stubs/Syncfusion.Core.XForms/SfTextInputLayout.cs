// Stand-in for Syncfusion's SfTextInputLayout (Syncfusion.Core.XForms): a container that shows its InputView.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public View InputView
        {
            get { return Content; }
            set { Content = value; }
        }

        public ContainerType ContainerType { get; set; }
    }

    public enum ContainerType
    {
        Filled,
        Outlined
    }
}
