/*
 * Binds the settings radio buttons to one SettingsVM; when a button becomes checked, its ClassId
 * is saved as the principal or the format choice.
 */
using FenreTra.Portable.ViewModel;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : ContentPage
	{
        /// <summary>
        /// One instance serves as both binding context and save target, so bindings see what the
        /// handlers save.
        /// </summary>
        SettingsVM settingsVM = new SettingsVM();
		public SettingsPage ()
		{
			InitializeComponent ();
            BindingContext = settingsVM;
            
		}

        private void SfRadioButton_StateChanged(object sender, StateChangedEventArgs e)
        {

            // Unchecked transitions are ignored, so only the newly selected button's ClassId is
            // saved.
            if(e.IsChecked == true)
            {
                SfRadioButton sfRadioButton = ((SfRadioButton)sender);

                string classId = sfRadioButton.ClassId;

                settingsVM.SavePrincipal(classId);

            }

        }

        private void SfRadioButton_StateChanged_1(object sender, StateChangedEventArgs e)
        {

            if (e.IsChecked == true)
            {
                SfRadioButton sfRadioButton = ((SfRadioButton)sender);

                string classId = sfRadioButton.ClassId;

                settingsVM.SaveFormat(classId);

            }


        }
    }
}
