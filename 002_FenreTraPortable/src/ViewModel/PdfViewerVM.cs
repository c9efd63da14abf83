/*
 * Wraps the given PDF bytes in a memory stream for the viewer and reads the stored "filePDF" path
 * once, at construction. The share and print commands both capture that one path, so a path stored
 * later is not seen. IsShare is true only when the path read was neither null nor empty.
 */
using System;
using System.ComponentModel;
using System.IO;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Interfaces;
using Plugin.SecureStorage;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Shows a PDF; once it is saved on the device ("filePDF") it can also be shared or printed.
    /// </summary>
    public class PdfViewerVM : INotifyPropertyChanged
    {
        public Stream PdfDocumentStream { get; set; }
        public bool IsShare { get; set; }
        public Command shareCommand { get; set; }
        public Command printCommand { get; set; }

        public PdfViewerVM(byte[] pdf)
        {
            PdfDocumentStream = new MemoryStream(pdf);
            string file = CrossSecureStorage.Current.GetValue("filePDF");
            IsShare = !string.IsNullOrEmpty(file);
            shareCommand = new Command(async () =>
            {
                try
                {
                    await Share.RequestAsync(new ShareFileRequest { File = new ShareFile(file) });
                }
                catch (Exception)
                {
                    // Any exception from the share request ends in the generic error alert instead
                    // of escaping the async command.
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                }
            });
            printCommand = new Command(() => DependencyService.Get<IPrintService>().Print(file));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
