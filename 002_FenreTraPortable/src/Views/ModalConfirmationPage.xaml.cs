using System;
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    /// <summary>
    /// Modal Confirmation Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModalConfirmationPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModalConfirmationPage"/> class.
        /// </summary>
        public ModalConfirmationPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Handles the event of pressing the accept button
        /// </summary>
        /// <param name="sender">Sender is the object that invokes this event</param>
        /// <param name="e">Event arguments</param>
        private void OnAcceptButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // The binding context must be a ConfirmationModel set before the button is
                // pressed; any other type fails the cast, and a null context fails when the flag
                // is set.
                ConfirmationModel model = (ConfirmationModel)this.BindingContext;
                // The choice is recorded before the dialog is popped, so whoever reads this model
                // once the dialog has closed already sees the user's answer.
                model.IsConfirmed = true;
                
                this.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
              throw ex;
            }
        }

        /// <summary>
        /// Handles the event of pressing the cancel button
        /// </summary>
        /// <param name="sender">Sender is the object that invokes this event</param>
        /// <param name="e">Event arguments</param>
        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            try
            {
                ConfirmationModel model = (ConfirmationModel)this.BindingContext;
                // Cancel always records false, the same as declining.
                model.IsConfirmed = false;
                
                this.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
