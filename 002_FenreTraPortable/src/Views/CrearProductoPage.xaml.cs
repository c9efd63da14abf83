/*
 * Creates product data through one MantenimientoProductosVM instance that serves as the page's
 * binding context. The first time the page appears, it clears two secure-storage keys and reloads
 * the pickers. Later appearances only set IsRefreshing. Radio buttons and image taps pass their
 * ClassId on to the view model or to a picker.
 */
using System;
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using Acr.UserDialogs;
using Plugin.SecureStorage;
using Syncfusion.XForms.Buttons;
using SuaveControls.FloatingActionButton;

namespace FenreTra.Portable.Views
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]

    public partial class CrearProductoPage : ContentPage
    {
        MantenimientoProductosVM productVM = new MantenimientoProductosVM();
        /// <summary>
        /// Counts OnAppearing calls so the first appearance can be told apart from later returns to
        /// the page.
        /// </summary>
        int count = 0;
        
        public CrearProductoPage()
        {
            InitializeComponent();
            this.BindingContext = productVM;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if(count!=0)
            {
                productVM.IsRefreshing = true;
            }
            else
            {
                CrossSecureStorage.Current.DeleteKey("Codecabys");
                CrossSecureStorage.Current.DeleteKey("Codeactivity");
                productVM.UpdatePickers();
            }
            count++;
        }

        private void SfRadioButton_StateChanged(object sender, StateChangedEventArgs e)
        {
            // IsChecked is nullable, so only a definite true passes; unchecking a button does not
            // trigger ShowOrHideData.
            if (e.IsChecked.HasValue && e.IsChecked.Value)
            {
                SfRadioButton sender1 = (SfRadioButton)sender;
                string radio = sender1.ClassId;
                productVM.ShowOrHideData(radio);
            }
        }

        private void Picker_Tapped(object sender, EventArgs e)
        {
            Image image = (Image)sender;
            // Any ClassId other than these two does nothing.
            if (image.ClassId=="typeCode")
            {
                typeCodePicker.Focus();
            }
            if(image.ClassId == "exoneration")
            {
                exonerationPicker.Focus();
            }
        }
    }
}
