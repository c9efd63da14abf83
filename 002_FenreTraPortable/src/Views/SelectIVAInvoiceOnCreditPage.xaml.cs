using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SelectIVAInvoiceOnCreditPage : ContentPage
    {
        /// <summary>
        /// Serves as the page's binding context and supplies the filtered invoice list, its record
        /// count and its pages.
        /// </summary>
        readonly SelectIVAInvoiceOnCreditVM VM = new SelectIVAInvoiceOnCreditVM();
        public SelectIVAInvoiceOnCreditPage()
        {
            InitializeComponent();
            BindingContext = VM;
            ltvInvoiceIVA.SelectionController = new DataPagerColor.SelectionControllerExt(ltvInvoiceIVA);
            // Clears the stored search text so that a date change made before any typing reloads
            // the list unfiltered.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }



        //method to search that occurs when the text is changed in the search bar
        public async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var button = (SearchBar)sender;
            // Saves the lowercased text, with null treated as empty, so DatePicker_PropertyChanged
            // can re-run the same filter later.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Whitespace-only input is cleared and treated as no filter.
                button.Text = "";
                await VM.GetListInvoices("");
                ObservableCollection<Factura> page = VM.GetPaginInvoices(0);
                // The page count is derived from VM.Records over a page size of five, and the
                // pager returns to index 0 to match the first page just loaded.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(VM.Records / 5));
                ltvInvoiceIVA.ItemsSource = page;
                dataPager.PageIndex = 0;
            }
            else
            {
                await VM.GetListInvoices(e.NewTextValue.ToLower());
                ObservableCollection<Factura> page = VM.GetPaginInvoices(0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(VM.Records / 5));
                ltvInvoiceIVA.ItemsSource = page;
                dataPager.PageIndex = 0;
            }
        }


        async void ListView_ItemTappedEventArgs(System.Object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)

        {
            // The tapped item is cast with as, so an item that is not a Factura reaches
            // selectInvoice as null.
            var invoice = (e.ItemData) as Factura;
            VM.selectInvoice(invoice);
            // Returns to the previous page as soon as an invoice is chosen.
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Runs on any property change of the date picker, not only the date, and reloads the list
        /// with the last stored search text.
        /// </summary>
        async void DatePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var texto = CrossSecureStorage.Current.GetValue("buscador");
            if (string.IsNullOrWhiteSpace(texto))
            {
                await VM.GetListInvoices("");
                ObservableCollection<Factura> page = VM.GetPaginInvoices(0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(VM.Records / 5));
                ltvInvoiceIVA.ItemsSource = page;
                dataPager.PageIndex = 0;
            }
            else
            {
                await VM.GetListInvoices(texto);
                ObservableCollection<Factura> page = VM.GetPaginInvoices(0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(VM.Records / 5));
                ltvInvoiceIVA.ItemsSource = page;
                dataPager.PageIndex = 0;
            }
        }
    }
}
