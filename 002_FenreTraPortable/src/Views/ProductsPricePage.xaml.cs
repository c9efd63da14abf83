/*
 * Shows a paged, searchable list of product prices. It loads pages from ProductsPriceVM into the
 * list view and sets the pager's page count from the view model's Records. The current search text
 * is saved in secure storage under "buscador", so that pager page requests keep using the same
 * filter. Tapping a row opens it for editing, and swiping it left deletes it.
 */
using System;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.SecureStorage;
using FenreTra.Portable.DataPagerColor;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsPricePage : ContentPage
    {
        ProductsPriceVM productsPriceVM;
        int count = 0;
		public ProductsPricePage(Prices price)
		{
            productsPriceVM = new ProductsPriceVM(price);
			InitializeComponent ();
            BindingContext = productsPriceVM;
            ltvProductsPrice.SelectionController = new SelectionControllerExt(ltvProductsPrice);
            // Clears any filter left over from an earlier visit, so the first page requests start
            // unfiltered.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        private async void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Saves the lower-cased text, which dataPager_OnDemandLoading reads back later; null
            // text is saved as an empty string.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? string.Empty).ToLower());

            // Each new search restarts at index 0 with five items per page, so a user on page 3
            // returns to the first page.
            var productsTemporal = await productsPriceVM.GetProductsPricesPaging((e.NewTextValue ?? string.Empty).ToLower(), 5, 0);
            this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling(productsPriceVM.Records / 5));
            ltvProductsPrice.ItemsSource = productsTemporal;
        }

        private async void dataPager_OnDemandLoading(object sender, Syncfusion.SfDataGrid.XForms.DataPager.OnDemandLoadingEventArgs e)
        {
            string search = string.Empty;

            // If no search text has been saved, the empty default is used, so every price is
            // listed.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador", null)))
            {
                search = CrossSecureStorage.Current.GetValue("buscador", null);
            }

            var productsTemporal = await productsPriceVM.GetProductsPricesPaging(search, e.PageSize, e.StartIndex);
            this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling(productsPriceVM.Records / 5));
            ltvProductsPrice.ItemsSource = productsTemporal;
        }

        private void ltvProductsPrice_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            productsPriceVM.GotoEditProductPrice((Prices)e.ItemData);
        }

        private async void ltvProductsPrice_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            var priceTemporal = (Prices)e.ItemData;
            var direction = e.SwipeDirection.ToString();
            // Only left swipes delete the row; swipes in other directions are ignored.
            if (direction == "Left")
            {
                bool response = await productsPriceVM.DeleteProductPrice(priceTemporal);
                this.ltvProductsPrice.ResetSwipe(false);
                if (response)
                {
                    // A successful delete reloads the first page without the saved search filter.
                    var productsTemporal = await productsPriceVM.GetProductsPricesPaging("", 5, 0);
                    this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling(productsPriceVM.Records / 5));
                    ltvProductsPrice.ItemsSource = productsTemporal;
                }
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // On the first appearance nothing is loaded here, and count goes from 0 to 1; on every
            // later return, such as coming back from the edit page, the first unfiltered page is
            // reloaded.
            if (count != 0)
            {
                var productsTemporal = await productsPriceVM.GetProductsPricesPaging("", 5, 0);
                this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling(productsPriceVM.Records / 5));
                ltvProductsPrice.ItemsSource = productsTemporal;
            }
            count++;
        }
    }
}
