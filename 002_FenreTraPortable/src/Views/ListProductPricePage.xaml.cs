/*
 * Shows a product list in pages, filtered by a lowercase search term kept in secure storage under
 * "buscador". The constructor builds and binds the view model and clears any stored term. Typing
 * stores the term and reloads the first page of 5 items. The pager's on-demand loading reads the
 * stored term back to fetch the requested page. Tapping an item hands it to the view model.
 */
using System.Collections.Generic;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListProductPricePage : ContentPage
    {

        ListProductPriceVM listProductPriceVM;
        public ListProductPricePage(long precio_id,List<Prices> listProduct)
        {
            listProductPriceVM = new ListProductPriceVM(precio_id,listProduct);

            InitializeComponent();

            BindingContext = listProductPriceVM;
            ltvProducts.SelectionController = new DataPagerColor.SelectionControllerExt(ltvProducts);
            // Clearing here keeps a term left from an earlier visit from filtering this page's
            // pager loads.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }
       
        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? string.Empty).ToLower());

            var source = await listProductPriceVM.GetProductosPaging((e.NewTextValue ?? string.Empty).ToLower(), 5, 0);
            // Decimal division keeps the remainder, so 12 records give Ceiling(2.4) = 3 pages
            // instead of 2.
            dataPager.PageCount = System.Convert.ToInt32(System.Math.Ceiling(listProductPriceVM.Records / 5M));
            ltvProducts.ItemsSource = source;
        }

        private async void dataPager_OnDemandLoading(object sender, Syncfusion.SfDataGrid.XForms.DataPager.OnDemandLoadingEventArgs e)
        {
            string search = string.Empty;
            // If the stored term is missing or empty, search stays empty and the page loads
            // unfiltered.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }
            var source = await listProductPriceVM.GetProductosPaging(search, e.PageSize, e.StartIndex);
            dataPager.PageCount = System.Convert.ToInt32(System.Math.Ceiling(listProductPriceVM.Records / 5M));
            ltvProducts.ItemsSource = source;

        }

        private void ltvProducts_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // The cast throws if the tapped item is not a Producto.
            listProductPriceVM.GotoAddProductPrice((Producto)e.ItemData);
        }
    }
}
