/*
 * Serves as a client-creation page bound to its own ClientesVM, whose radio buttons pass their
 * ClassId to the view model to show or hide fields. The first appearance clears the stored
 * CategoryPrice key, and each later appearance sets IsRefreshing instead.
 */
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using System;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrearCliente : ContentPage
    {
        ClientesVM clientesVM = new ClientesVM();
        /// <summary>
        /// Counts OnAppearing calls, so zero marks the first appearance.
        /// </summary>
        int count = 0;
        public CrearCliente()
        {
            InitializeComponent();
            BindingContext = clientesVM;
        }

        private void SfRadioButton_StateChanged(object sender, StateChangedEventArgs e)
        {
            // IsChecked is nullable, and only the newly checked button acts, so unchecking events
            // are ignored.
            if (e.IsChecked != null && (bool)e.IsChecked)
            {
                SfRadioButton rdoBtn = (SfRadioButton)sender;
                string clientClass = rdoBtn.ClassId;
                clientesVM.ShowOrHideData(clientClass);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (count!=0)
            {
                clientesVM.IsRefreshing = true;
            }
            else
            {
                // Runs only on the first appearance, when count is still zero.
                CrossSecureStorage.Current.DeleteKey("CategoryPrice");
            }
            count++;
        }

        private void Picker_Tapped(object sender, EventArgs e)
        {
            // Moves focus from the tapped element to the exoneration picker.
            exonerationPicker.Focus();
        }
    }
}
