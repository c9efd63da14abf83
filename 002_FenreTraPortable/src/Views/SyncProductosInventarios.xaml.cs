/*
 * Shows product inventory rows in a list with a data pager and passes image taps to the view
 * model. Each tapped image's ClassId is used as an index into the list's items, which are
 * converted to ProductoMoneda objects. The selected item is then sent to the view model for
 * syncing or editing.
 */
using System;
using System.Collections.Generic;
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using FenreTra.Portable.Models;
using Syncfusion.ListView.XForms;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncProductosInventarios : ContentPage
    {
        /// <summary>
        /// Counts how many times the page has appeared, so the first appearance can be told apart
        /// from later ones.
        /// </summary>
        int count = 0;
        SyncProductosInventariosVM VM = new SyncProductosInventariosVM();
        public SyncProductosInventarios()
        {
            InitializeComponent();
            BindingContext = VM;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // On later appearances only, moves the pager to the page it already shows, so that
            // page is loaded again.
            if (count != 0)
            {
                int CurrentIndex = dataPager.PageIndex;
                dataPager.MoveToPage(CurrentIndex);
            }
            count = count + 1;
        }

        private void ProductoSelected_Clicked(object sender, EventArgs e)
        {
            Image test = (Image)sender;
            // ClassId holds the row index as text; Int32.Parse throws if it is not numeric.
            string ID = ((VisualElement)test).ClassId;
            // Round-trips the untyped ItemsSource through JSON to get a typed list.
            string CatedraJson = JsonConvert.SerializeObject(ltvProductsInventories.ItemsSource);
            List<ProductoMoneda> pMonedaList = JsonConvert.DeserializeObject<List<ProductoMoneda>>(CatedraJson);

            VM.SincronizarProducto(pMonedaList[Int32.Parse(ID)]);
        }
        private void EditProductoSelected_Clicked(object sender, EventArgs e)
        {
            Image test = (Image)sender;
            string ID = ((VisualElement)test).ClassId;
            string CatedraJson = JsonConvert.SerializeObject(ltvProductsInventories.ItemsSource);
            List<ProductoMoneda> pMonedaList = JsonConvert.DeserializeObject<List<ProductoMoneda>>(CatedraJson);

            VM.GoToEditProductoMoneda(pMonedaList[Int32.Parse(ID)]);
        }
    }
}
