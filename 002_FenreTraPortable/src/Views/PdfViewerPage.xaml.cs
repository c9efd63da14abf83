/*
 * Shows a PDF from raw bytes: the page builds its XAML viewer, binds a view model wrapping the
 * bytes, then hides four toolbar items.
 */
using System;
using System.Diagnostics;
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewerPage : ContentPage
    {
        public PdfViewerPage(byte[] pdf)
        {
            // Any setup exception is only written to debug output, so the page may still open
            // partly initialized.
            try
            {
                InitializeComponent();
                BindingContext = new PdfViewerVM(pdf);
                // Must follow InitializeComponent, which creates pdfViewerControl.
                pdfViewerControl.Toolbar.SetToolbarItemVisibility("print", false);
                pdfViewerControl.Toolbar.SetToolbarItemVisibility("save", false);
                pdfViewerControl.Toolbar.SetToolbarItemVisibility("undo", false);
                pdfViewerControl.Toolbar.SetToolbarItemVisibility("redo", false);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }
    }
}
