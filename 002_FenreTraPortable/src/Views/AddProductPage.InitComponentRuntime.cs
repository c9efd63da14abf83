/*
 * Loads the page's XAML at runtime, then looks up the btnIVAI button and taxesPicker picker by
 * name and stores them in their fields.
 */
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    public partial class AddProductPage
    {
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::FenreTra.Portable.Views.AddProductPage));
            // The lookups must follow LoadFromXaml, because the named elements exist only after
            // the markup is loaded.
            btnIVAI = this.FindByName<global::Xamarin.Forms.Button> ("btnIVAI");
            taxesPicker = this.FindByName<global::Xamarin.Forms.Picker> ("taxesPicker");
        }
    }
}
