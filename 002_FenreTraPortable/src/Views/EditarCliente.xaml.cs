/*
 * Edits a customer on a Xamarin.Forms page bound to a ClientesVM built from the given customer.
 * Checking a radio button passes its ClassId to the view model to show or hide data. The first
 * appearance deletes the stored "CategoryPrice" key, and later appearances set IsRefreshing.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditarCliente : ContentPage
    {
        ClientesVM clientesVM;
        /// <summary>
        /// Counts OnAppearing calls, so it is zero only before the first appearance.
        /// </summary>
        int count = 0;

        public EditarCliente(Cliente parameterCustomer)
        {
            InitializeComponent();
            clientesVM = new ClientesVM(parameterCustomer);
            BindingContext = clientesVM;
        }

        private void SfRadioButton_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            // IsChecked is nullable, and only a true value is acted on, so unchecking events are
            // ignored.
            if(e.IsChecked.HasValue && e.IsChecked.Value)
            {
                Syncfusion.XForms.Buttons.SfRadioButton radioButton = (Syncfusion.XForms.Buttons.SfRadioButton)sender;
                string classId = ((VisualElement)radioButton).ClassId;
                clientesVM.ShowOrHideData(classId);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (count != 0)
            {
                clientesVM.IsRefreshing = true;
            }
            else
            {
                Plugin.SecureStorage.CrossSecureStorage.Current.DeleteKey("CategoryPrice");
            }
            count++;
        }

        private void Picker_Tapped(object sender, EventArgs e)
        {
            ((VisualElement)exonerationPicker).Focus();
        }
    }
}
