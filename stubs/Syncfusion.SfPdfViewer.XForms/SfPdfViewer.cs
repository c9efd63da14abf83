// Stand-in for Syncfusion's SfPdfViewer (Syncfusion.SfPdfViewer.XForms): shows the text of the PDF in InputFileStream, read with PdfPig, in a Label.
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : ContentView
    {
        public static readonly BindableProperty InputFileStreamProperty = BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfPdfViewer)bindable).Show((Stream)newValue));

        readonly Label text = new Label();

        public SfPdfViewer()
        {
            Content = text;
        }

        public Stream InputFileStream
        {
            get { return (Stream)GetValue(InputFileStreamProperty); }
            set { SetValue(InputFileStreamProperty, value); }
        }

        public Toolbar Toolbar { get; } = new Toolbar();

        void Show(Stream stream)
        {
            if (stream == null)
            {
                text.Text = null;
                return;
            }
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            using (var document = PdfDocument.Open(bytes.ToArray()))
            {
                text.Text = string.Join("\n", document.GetPages().Select(page => ContentOrderTextExtractor.GetText(page)));
            }
        }
    }

    public class Toolbar
    {
        // The stand-in draws no toolbar, so there is nothing to hide or show.
        public void SetToolbarItemVisibility(string itemName, bool visible)
        {
        }
    }
}
