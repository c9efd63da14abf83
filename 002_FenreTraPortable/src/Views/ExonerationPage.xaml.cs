/*
 * Builds the exoneration page from a cabys string, binds it to a view model made from that string,
 * and lets two tap handlers give focus to their pickers.
 */
using FenreTra.Portable.ViewModel;
using Syncfusion.GridCommon.ScrollAxis;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExonerationPage : ContentPage
    {
        ExonerationVM exonerationVM;
        public ExonerationPage(string cabys)
        {
            exonerationVM = new ExonerationVM(cabys);
            InitializeComponent();
            // Setting BindingContext after InitializeComponent lets the XAML bindings resolve
            // against the view model.
            BindingContext = exonerationVM;
        }

        void Picker_Tapped(object sender, EventArgs e)
        {
            // Giving the picker focus opens its selection list, so tapping the nearby element acts
            // like tapping the picker.
            this.exonerationPicker.Focus();
        }

        void PickerInstitution_Tapped(object sender, EventArgs e)
        {
            this.exonerationInstitutionPicker.Focus();
        }
    }
}
