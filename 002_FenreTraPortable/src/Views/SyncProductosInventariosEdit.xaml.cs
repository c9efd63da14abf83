/*
 * Shows an edit page for one ProductoMoneda: the constructor wraps it in a view model used as the
 * binding context, and each appearance asks that view model to load its pickers.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncProductosInventariosEdit : ContentPage
    {
        private SyncProductosInventariosVM productVM;
        public SyncProductosInventariosEdit(ProductoMoneda p)
        {
            InitializeComponent();
            productVM = new SyncProductosInventariosVM(p);
            BindingContext = productVM;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Called on every appearance, not only the first, so returning to this page triggers
            // it again.
            productVM.GetAllPickers ();
        }
    }
}
