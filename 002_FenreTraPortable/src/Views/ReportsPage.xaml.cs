/*
 * Shows a list of reports and turns a tap on a report's image into a generation request through
 * the page's view model. The tapped image carries the row index in its ClassId and the file
 * extension in its first style class. When the page disappears, the stored "filePDF" entry is
 * deleted.
 */
using System;
using System.Collections.Generic;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsPage : ContentPage
    {
        private FenreTra.Portable.ViewModel.ReportsVM reportsVM;
        public ReportsPage(string name)
        {
            reportsVM = new FenreTra.Portable.ViewModel.ReportsVM(name);
            InitializeComponent();
            BindingContext = reportsVM;

        }

        private void Reports_Tapped(object sender, EventArgs e)
        {
            Image selectedReport = (Image)sender;
            string classId = selectedReport.ClassId;

            // Round-tripping ItemsSource through JSON yields a List<Reports> whatever the bound
            // collection's type, so setting tipoExtension below changes a copy rather than the
            // bound item.
            var resultListReports = JsonConvert.SerializeObject(ltvReports.ItemsSource);
            List<Reports> lr = JsonConvert.DeserializeObject<List<Reports>>(resultListReports);
            // A non-numeric ClassId throws FormatException, and an index past the list's end
            // throws ArgumentOutOfRangeException.
            Reports report = lr[int.Parse(classId)];

            // An image with no style classes throws here.
            string tipoextension = selectedReport.StyleClass[0];

            // The two listing reports get dedicated calls that take the extension as an argument;
            // every other report carries it in tipoExtension.
            if (report.reporte_nombre != "Listado de Clientes" && report.reporte_nombre != "Listado de Productos")
            {
                report.tipoExtension = tipoextension;
                reportsVM.GotoGenerateReport(report);
            }
            else
            {
                if (report.reporte_nombre == "Listado de Clientes")
                {
                    reportsVM.GetReportListCustumer(report, tipoextension);
                }
                if (report.reporte_nombre == "Listado de Productos")
                {
                    reportsVM.GetReportListProduct(report, tipoextension);
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CrossSecureStorage.Current.DeleteKey("filePDF");
        }

        private async void DownloadReports_Clicked(object sender, EventArgs e)
        {
            DownloadReportsPage notificationPage = new DownloadReportsPage();
            await Navigation.PushPopupAsync(notificationPage);
        }
    }
}
