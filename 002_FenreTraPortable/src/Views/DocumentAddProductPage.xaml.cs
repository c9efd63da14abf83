/*
 * Drives a product search and picker page with paged results. The constructor clears the stored
 * "buscador" search text. Each search change saves the new text and reloads the first page of five
 * products from the view model. It then recomputes the pager's page count from the view model's
 * Records. Tapping a product passes it to the view model and opens AddProductPage.
 */
using System;
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentAddProductPage : ContentPage
    {
        private DocumentAddProductVM documentAddProductVM = new DocumentAddProductVM();
        public DocumentAddProductPage()
        {
            InitializeComponent();
            BindingContext = documentAddProductVM;
            ltvProduct.SelectionController = new SelectionControllerExt(ltvProduct);
            // Starts each new page without a search string left over from an earlier visit.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        public async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The raw text is stored before the whitespace check, so blank input is saved as well.
            CrossSecureStorage.Current.SetValue("buscador", e.NewTextValue);
            var entry = ((SearchBar)sender);
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Resets whitespace-only input to an empty box before the unfiltered first-page
                // load.
                entry.Text = "";
                var productos = await documentAddProductVM.GetProductosPaging("", 5, 0);
                // Page count is Records divided by the page size of five, passed through
                // Math.Ceiling.
                this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling(documentAddProductVM.Records / 5));
                this.ltvProduct.ItemsSource = productos;
            }
            else
            {
                // The query is lowercased, and offset zero means results start again from the
                // first page.
                var productos = await documentAddProductVM.GetProductosPaging(e.NewTextValue.ToLower(), 5, 0);
                this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling(documentAddProductVM.Records / 5));
                this.ltvProduct.ItemsSource = productos;
            }
        }

        private async void ListView_ItemTappedEventArgs(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            Producto product = (Producto)e.ItemData;
            double typeChange = Convert.ToDouble(CrossSecureStorage.Current.GetValue("tipoCambio"));
            // The selection goes into the view model before navigation starts.
            documentAddProductVM.selectProduct(product);

            await Application.Current.MainPage.Navigation.PushAsync(new AddProductPage());
        }
    }
}
