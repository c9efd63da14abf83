/*
 * Lists the user's report notifications from the server and downloads the file behind a chosen
 * one. Each call builds a fresh Reports request from the company id and token in secure storage.
 * GetListRepost fills the list and derives two opposite visibility flags and a list height from
 * its count; GeReportByNotification fetches the bytes, saves them through the platform IFiles
 * service, then either opens a PDF viewer or shows the saved path. Both methods are async void and
 * turn any failure into an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Interfaces;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// The reports the user asked for (they are made on the server and listed when ready), and
    /// the download of a finished one.
    /// </summary>
    public class DownloadReportsVM : INotifyPropertyChanged
    {
        ObservableCollection<Reports> notificatios;
        public ObservableCollection<Reports> ListNotificatios
        {
            get { return notificatios; }
            set
            {
                notificatios = value;
                OnPropertyChanged("ListNotificatios");
            }
        }
        /// <summary>
        /// IsVisible and IsNotVisible are set as opposites after each load; before the first load
        /// only IsNotVisible is true.
        /// </summary>
        bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }
        bool isNotVisible = true;
        public bool IsNotVisible
        {
            get { return isNotVisible; }
            set
            {
                isNotVisible = value;
                OnPropertyChanged("IsNotVisible");
            }
        }
        int heigth;
        public int Heigth
        {
            get { return heigth; }
            set
            {
                heigth = value;
                OnPropertyChanged("Heigth");
            }
        }

        Reports NewRequest()
        {
            return new Reports
            {
                Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                Token = CrossSecureStorage.Current.GetValue("tokenFCL")
            };
        }

        public async void GetListRepost()
        {
            try
            {
                // The loading dialog is disposed when the using block ends, which happens before
                // the catch shows its alert.
                using (UserDialogs.Instance.Loading(Languages.LoadingList))
                {
                    var response = await NewRequest().GetNotifications();
                    ListNotificatios = new ObservableCollection<Reports>(response.Obj);
                    IsVisible = ListNotificatios.Count > 0;
                    IsNotVisible = !IsVisible;
                    // The list height is 100 per report, so 3 reports give 300 and an empty list
                    // gives 0.
                    Heigth = ListNotificatios.Count * 100;
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageGettingData, Languages.Accept);
            }
        }

        /// <summary>
        /// Saves the finished report on the device; a PDF is then shown, other files are named in
        /// a message.
        /// </summary>
        public async void GeReportByNotification(Reports report)
        {
            try
            {
                // Declared outside the using so the loading dialog covers only the download, not
                // the save or the navigation.
                byte[] file;
                using (UserDialogs.Instance.Loading(Languages.Downloading))
                {
                    file = await NewRequest().GetReportFile(report.notificacion_id);
                }
                // Every file type goes through DownloadPdfFile, and the returned path is stored
                // under "filePDF" for PDFs and other files alike.
                string path = DependencyService.Get<IFiles>().DownloadPdfFile(file, report.nameCompleted);
                CrossSecureStorage.Current.SetValue("filePDF", path);
                // The comparison is case-sensitive on exactly "pdf"; any other value shows the
                // saved path in a message instead.
                if (report.tipoExtension == "pdf")
                {
                    // The top popup page is removed before the viewer is pushed; the viewer gets
                    // the bytes already in memory, not the saved path.
                    await Application.Current.MainPage.Navigation.PopPopupAsync();
                    await Application.Current.MainPage.Navigation.PushAsync(new PdfViewerPage(file));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseDownloadDocument + " " + path, Languages.Accept);
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
