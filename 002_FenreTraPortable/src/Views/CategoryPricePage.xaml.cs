/*
 * Shows a paged, searchable list of category prices. Typing in the search box stores the
 * lowercased text under the secure-storage key "buscador" and loads the first five records, and
 * the pager's on-demand event reads that key back so later pages keep the same filter. Each load
 * sets the pager's page count from the view model's Records and replaces the list's items. Tapping
 * an item passes it to the view model's SavePrice.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Syncfusion.SfDataGrid.XForms.DataPager;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using System.Collections.ObjectModel;
using FenreTra.Portable.DataPagerColor;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryPricePage : ContentPage
    {
        private CategoryPriceVM categoryPriceVM = new CategoryPriceVM();

        public CategoryPricePage()
        {
            InitializeComponent();
            this.BindingContext = categoryPriceVM;
            ltvCategoryPrice.SelectionController = new SelectionControllerExt(ltvCategoryPrice);
            // Clears any search left from an earlier visit, so the pager's first load runs without
            // a filter.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }       

        async void search_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Null text is stored and searched as an empty string.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());

            // A new search always reloads from start index 0 with a page size of 5.
            ObservableCollection<Prices> source = await this.categoryPriceVM.GetCategoryPricesPaging((e.NewTextValue ?? "").ToLower(), 5, 0);

            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(categoryPriceVM.Records / 5));
            ltvCategoryPrice.ItemsSource = source;


        }

        async void dataPager_OnDemandLoading(System.Object sender, OnDemandLoadingEventArgs e)
        {
            string search = string.Empty;
            // Falls back to an empty search when no filter has been stored.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador")))
            {
                search = CrossSecureStorage.Current.GetValue("buscador");
            }
            ObservableCollection<Prices> source = await this.categoryPriceVM.GetCategoryPricesPaging(search, e.PageSize, e.StartIndex);
           
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(categoryPriceVM.Records / 5));
            ltvCategoryPrice.ItemsSource = source;
        }

        private void ltvCategoryPrice_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            categoryPriceVM.SavePrice((Prices)e.ItemData);
        }
    }
}
