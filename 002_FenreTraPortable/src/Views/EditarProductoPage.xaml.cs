/*
 * Page for editing a product. The constructor builds a MantenimientoProductosVM from the given
 * product and binds the page to it. A checked radio button passes its ClassId to the view model,
 * and tapping an image focuses the matching picker.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;
using Syncfusion.XForms.Buttons;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditarProductoPage : ContentPage
    {
        MantenimientoProductosVM productosVM;

        /// <summary>
        /// Counts OnAppearing calls, so the first appearance after construction skips the refresh.
        /// </summary>
        int count = 0;

        public EditarProductoPage(Producto cProduct)
        {
            InitializeComponent();

            productosVM = new MantenimientoProductosVM(cProduct);

            this.BindingContext = productosVM;


        }

        void SfRadioButton_StateChanged(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            // IsChecked is nullable, so only an explicit true passes; unchecked or indeterminate
            // states do nothing.
            if (e.IsChecked != null && e.IsChecked == true)
            {
                var radioButton = (SfRadioButton)sender;
                var radioText = radioButton.ClassId;

                productosVM.ShowOrHideData(radioText);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (count != 0)
            {
                productosVM.IsRefreshing = true;
            }

            count++;

        }

        void Picker_Tapped(System.Object sender, System.EventArgs e)
        {
            var test = (Image)sender;

            var classId = test.ClassId;

            // ClassId must match the XAML values exactly; any other id focuses nothing.
            if (classId == "typeCode")
            {
                typeCodePicker.Focus();
            }
            if(classId == "exoneration")
            {
                exonerationPicker.Focus();
            }
        }

    }
}
