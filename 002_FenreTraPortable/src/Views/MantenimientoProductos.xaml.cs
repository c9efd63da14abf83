/*
 * Shows products in a Syncfusion list with a data pager, a search bar, per-row image buttons and
 * swipe gestures, and passes loading, editing, tax, inventory-sync and activation work to
 * MantenimientoProductosVM. The search term is kept in secure storage under "buscador", which is
 * deleted when the page is built and rewritten on each text change and on every appearance after
 * the first. After a search or a successful swipe, the page reloads by updating ItemsSource or
 * moving the pager to its current page.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms.DataPager;
using FenreTra.Portable.DataPagerColor;
using Syncfusion.SfDataGrid.XForms;
using FenreTra.Portable.Behavior;
using System.Collections.Generic;
using Plugin.SecureStorage;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MantenimientoProductos : ContentPage
    {
        /// <summary>
        /// One view model instance serves as the binding context and handles every data call the
        /// page makes.
        /// </summary>
        MantenimientoProductosVM productVM = new MantenimientoProductosVM();
        /// <summary>
        /// Counts appearances, so the first OnAppearing can be told apart from later ones.
        /// </summary>
        int count = 0;
        public MantenimientoProductos()
        {
            InitializeComponent();
            
            BindingContext = productVM;
            ltvProducts.SelectionController = new SelectionControllerExt(ltvProducts);
            // Clears any search term left in storage, so the page starts without a filter.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }


        private void ListView_ItemTappedEventArgs(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {

            productVM.GotoEditProduct((Producto)e.ItemData);
        }
        void Taxes_Clicked(object sender, EventArgs e)
        {
           // The tapped image's ClassId holds the row index as text; int.Parse throws if it is not
           // numeric, and indexing throws if it lies past the list.
           var button = (Image)sender;
            var txt = ((Xamarin.Forms.Element)button).ClassId;
            // Converting ItemsSource to JSON and back gives a typed List<Producto>, so the view
            // model receives a copy rather than the list's own item.
            var itemSource = JsonConvert.SerializeObject(ltvProducts.ItemsSource);
            var producto = JsonConvert.DeserializeObject<List<Producto>>(itemSource);
            productVM.GotoTaxesProduct(producto[int.Parse(txt)]);

        }
        void SyncInventarios_Clicked(object sender, EventArgs e)
        {
            var button = (Image)sender;
            var txt = ((Xamarin.Forms.Element)button).ClassId;
            var itemSource = JsonConvert.SerializeObject(ltvProducts.ItemsSource);
            var producto = JsonConvert.DeserializeObject<List<Producto>>(itemSource);
            var theProduct = producto[int.Parse(txt)];
             productVM.SyncProductToInventarios(theProduct);

        }

        public async void SearchBar_OnTextChanged(object sender,TextChangedEventArgs e)
        {
            SearchBar button = (SearchBar)sender;
            // A null new text is stored as an empty string, lowercased like the search term.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());
            // Quitar los productos de busqueda. Mostrar todos
            if (String.IsNullOrWhiteSpace(e.NewTextValue))
            {
                button.Text = "";
                var productX = await productVM.GetProducts("",5,0,100);             
                // The pager's page count comes from productVM.Records and a page size of five, so
                // it follows the latest result.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(productVM.Records / 5));
                ltvProducts.ItemsSource = productX;
            }
            else
            {
                var product = await productVM.GetProducts(e.NewTextValue.ToLower(),5,0,100);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(productVM.Records / 5));
                ltvProducts.ItemsSource = product;
            }
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            productVM.GetAllPickers();
            // The first appearance is skipped, because the constructor has just cleared the key
            // and the list has not been paged yet.
            if (count != 0)
            {
                // The lookup pages share "buscador": the list takes back its own text.
                CrossSecureStorage.Current.SetValue("buscador", search.Text?.ToLower() ?? "");
                var pageNah = dataPager.PageIndex;
                dataPager.MoveToPage(pageNah);
            }
            count++;

            var items = ToolbarItems;
            // The first toolbar item is removed when the inventory configuration says products do
            // not affect inventory.
            var itemToHide = items.FirstOrDefault();
            if(itemToHide != null)
            {
                await productVM.GetConfiguracionInventarios();
                if (!productVM.AfectaInventarios)
                {
                    items.Remove(itemToHide);
                }
            }
        }

        private async void ltvProducts_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            Producto productTemporal = (Producto)e.ItemData;
            string direction = e.SwipeDirection.ToString();
            // The page index is read before the await, so the same page is reloaded after the
            // server call.
            var pageNah = dataPager.PageIndex;

            // A right swipe activates only an inactive product, and a left swipe acts only on an
            // active one.
            if (direction == "Right" && !productTemporal.estado)
            {
                var response = await productVM.ActivarProduct(productTemporal);
                if (response)
                {
                    e.SwipeOffset = 0;
                    dataPager.MoveToPage(pageNah);

                }
            }
            else if (direction == "Left" && productTemporal.estado)
            {
                var response = await productVM.DeleteorInactiveProduct(productTemporal);
                if (response)
                {
                    e.SwipeOffset = 0;
                    dataPager.MoveToPage(pageNah);
                }

            }
            else
            {
                // Any other swipe is snapped back and explained with a message that depends on its
                // direction.
                if (direction == "Right")
                {
                    e.SwipeOffset = 0;
                    await Application.Current.MainPage.DisplayAlert(Helpers.Languages.Message, Helpers.Languages.MessageActivateProduct, Helpers.Languages.Accept);
                }
                else
                {
                    e.SwipeOffset = 0;
                    await Application.Current.MainPage.DisplayAlert(Helpers.Languages.Message, Helpers.Languages.MessageInactivatedProduct, Helpers.Languages.Accept);

                }
               
            }


        }
    }
}
