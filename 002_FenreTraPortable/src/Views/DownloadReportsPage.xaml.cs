/*
 * Shows a popup list of reports from one DownloadReportsVM, which is also the binding context. The
 * list reloads each time the popup appears, and tapping an item either shows its message or asks
 * the view model for that report.
 */
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadReportsPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        DownloadReportsVM notificationVM = new DownloadReportsVM();
        public DownloadReportsPage()
        {
            InitializeComponent();
            BindingContext = notificationVM;
            ltvNotifications.SelectionController = new SelectionControllerExt(ltvNotifications);
        }

        async void ltvNotifications_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // The cast assumes every list item is a Reports object; any other item type throws
            // InvalidCastException.
            var dataRepor = (Reports)e.ItemData;

            // A poseeReporte of 0 or 2 only shows the message, 1 requests the report, and any
            // other value does nothing.
            if (dataRepor.poseeReporte == 0 || dataRepor.poseeReporte == 2)
            {
                await DisplayAlert(Languages.Message, dataRepor.mensaje, Languages.Accept);
            }

            if (dataRepor.poseeReporte == 1)
            {
                notificationVM.GeReportByNotification(dataRepor);
            }
        }

        async void Close_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance rather than in the constructor, so reopening the popup
            // refreshes the list.
            notificationVM.GetListRepost();
        }
    }
}
