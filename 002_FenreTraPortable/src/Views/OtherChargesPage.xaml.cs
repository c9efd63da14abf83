/*
 * Shows a popup list of other charges bound to an OtherChargesVM, where the user can delete rows
 * or open AddOtherChargesPage to add one. Adding is capped by the list stored under the
 * secure-storage key "datosOtrosCargos". Every appearance after the first sets IsRefreshing, and
 * the add page's Disappearing handler calls OnAppearing so the list refreshes.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.Helpers;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherChargesPage : Rg.Plugins.Popup.Pages.PopupPage
    {

        OtherChargesVM otherChargesVM = new OtherChargesVM();
        /// <summary>
        /// Counts appearances; 0 marks the first one, which does not trigger a refresh.
        /// </summary>
        int cout = 0;
        public OtherChargesPage()
        {
            InitializeComponent();
            BindingContext = otherChargesVM;
            
        }
        private void Delete_Clicked(object sender, EventArgs e)
        {
            var button = (Image)sender;
            // The image's ClassId carries the row id and must parse as an integer, or Int32.Parse
            // throws.
            string ROwId = button.ClassId;
            // Round-tripping ItemsSource through JSON yields a typed List<OtherCharges> copy for
            // DeletetoList.
            string value = JsonConvert.SerializeObject(ltvOtherCharges.ItemsSource);
            List<OtherCharges> DataOtherCharges = JsonConvert.DeserializeObject<List<OtherCharges>>(value);
            otherChargesVM.DeletetoList(DataOtherCharges, Int32.Parse(ROwId));

        }
        private async void Close_Clicked(object sender, EventArgs e)
        {

            await Navigation.PopPopupAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // For example, cout is 0 when the page opens and 1 when the add page closes, so only
            // the second call sets IsRefreshing.
            if (cout != 0)
            {
                otherChargesVM.IsRefreshing = true;
            }
            cout++;
        }
        private async void AddOtherCharges_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosOtrosCargos", null)))
            {
                List<OtherCharges> DataOtherCharges = JsonConvert.DeserializeObject<List<OtherCharges>>(CrossSecureStorage.Current.GetValue("datosOtrosCargos", null));
                // With 14 stored charges the add page opens; with 15 the alert is shown.
                if (DataOtherCharges.Count < 15)
                {
                    AddOtherChargesPage contactscustomerPage = new AddOtherChargesPage();
                    contactscustomerPage.Disappearing += (sender2, e2) => {
                        OnAppearing();
                    };
                    await Navigation.PushPopupAsync(contactscustomerPage);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.ErrorMaxlenghtOtherCharges, Languages.Accept);

                }
            }
            else

            {
                // With no stored data there are no charges yet, so the add page opens without a
                // limit check.
                AddOtherChargesPage contactscustomerPage = new AddOtherChargesPage();
                contactscustomerPage.Disappearing += (sender2, e2) => {
                    OnAppearing();
                };
                await Navigation.PushPopupAsync(contactscustomerPage);

            }
            
        }

    }
}
