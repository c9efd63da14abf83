/*
 * Shows a compiled-XAML page whose bindings resolve against a view model the page creates itself.
 */
using FenreTra.Portable.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRecargaCyvilor : ContentPage
    {
        /// <summary>
        /// Created per page instance, so no state is shared between pages.
        /// </summary>
        RecargaCyvilorVM VM = new RecargaCyvilorVM();
        public AddRecargaCyvilor()
        {
            InitializeComponent();
            BindingContext = VM;
        }
    }
}
