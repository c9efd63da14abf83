using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Views;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using SuaveControls.Views;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Prices = FenreTra.Portable.Models.Prices;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PricesPage : ContentPage
    {
        #region "Atributos"
        private PricesVM pricesVM = new PricesVM();
        int count = 0;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Constructor
        /// </summary>
        public PricesPage()
        {
            InitializeComponent();
            BindingContext = pricesVM;
            ltvPrices.SelectionController = new DataPagerColor.SelectionControllerExt(ltvPrices);
            // Clears any search term left in secure storage, so a new page starts unfiltered until
            // the user types.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }
        #endregion

        #region "Metodos"
        /// <summary>
        /// Metodo al cambiar el texto del buscador
        /// </summary>
        /// <param name="sender">objeto sender</param>
        /// <param name="e">objeto e</param>
        private async void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The lower-cased term is stored so later pager requests in dataPager_OnDemandLoading
            // apply the same filter.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());
            // A new search always reloads from the first record (start index 0), five records per
            // page.
            var prices = await pricesVM.GetPricesPaging((e.NewTextValue ?? "").ToLower(), 5, 0);
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(pricesVM.Records / 5));
            ltvPrices.ItemsSource = prices;
        }

        /// <summary>
        /// Metodo que navega a la vista Products
        /// </summary>
        /// <param name="sender">objeto que disparo el evento</param>
        /// <param name="e">argumentos del evento</param>
        private void Products_Clicked(object sender, EventArgs e)
        {
            Image currenImage = (Image)sender;
            var index = currenImage.ClassId;
            // The items are round-tripped through JSON to get a typed list of Prices from the
            // untyped ItemsSource.
            var datosJson = JsonConvert.SerializeObject(ltvPrices.ItemsSource);
            var pricesList = JsonConvert.DeserializeObject<List<Models.Prices>>(datosJson);
            // ClassId is bound to buttonID, and that value is used as the index into the items
            // currently shown. A non-numeric or out-of-range value throws here.
            Models.Prices price = pricesList[int.Parse(index)];
            pricesVM.GotoProductsPrice(price);
        }

        /// <summary>
        /// Metodo que navega a la vista AddPricePage
        /// </summary>
        /// <param name="sender">Objeto que disparo el evento</param>
        /// <param name="e">argumentos del evento</param>
        private async void AddPricePage_Clicked(object sender, EventArgs e)
        {
            AddPricePage addPricePage = new AddPricePage(null);
            // When the popup closes, OnAppearing runs so the current page reloads with any added
            // price.
            addPricePage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(addPricePage);
        }

        /// <summary>
        /// Metodo que recarga la pagina actual del paginador al volver a la vista
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The first appearance only counts. Every later call, whether from the platform or a
            // closed popup, reloads the current pager page.
            if (count != 0)
            {
                // The lookup pages share "buscador": the list takes back its own text.
                CrossSecureStorage.Current.SetValue("buscador", search.Text?.ToLower() ?? "");
                var currentIndex = dataPager.PageIndex;
                dataPager.MoveToPage(currentIndex);
            }
            count++;
        }
        #endregion

        #region "Metodo dataPager"
        /// <summary>
        /// Evento del sfdataPager que trae la paginacion y la pinta en la lstview
        /// </summary>
        /// <param name="sender">Objeto que disparo el evento</param>
        /// <param name="e">argumentos del evento</param>
        private async void dataPager_OnDemandLoading(object sender, Syncfusion.SfDataGrid.XForms.DataPager.OnDemandLoadingEventArgs e)
        {
            string search = string.Empty;
            // A missing or empty stored term means no filter, and the empty string is sent
            // instead.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador")))
            {
                search = CrossSecureStorage.Current.GetValue("buscador");
            }

            // The pager supplies the page size and start index. The stored search term keeps
            // paging within the filtered results.
            var prices = await pricesVM.GetPricesPaging(search, e.PageSize, e.StartIndex);
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(pricesVM.Records / 5));
            ltvPrices.ItemsSource = prices;
        }
        #endregion

        #region "Metodo listview"
        /// <summary>
        /// Evento del itemTapped
        /// </summary>
        /// <param name="sender">sender que dispara el evento</param>
        /// <param name="e">objeto del evento</param>
        private async void ltvPrices_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // The tapped item is passed to the popup for editing, whereas the add button passes
            // null.
            AddPricePage addPricePage = new AddPricePage((Models.Prices)e.ItemData);
            addPricePage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushPopupAsync(addPricePage);
        }

        /// <summary>
        /// Evento de swipe ended de la lista de precios
        /// </summary>
        /// <param name="sender">sender que dispara el evento</param>
        /// <param name="e">objeto del evento</param>
        private async void ltvPrices_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            Prices priceTemporal = (Prices)e.ItemData;
            string direction = e.SwipeDirection.ToString();
            // The page index is captured before the await, so the reload after deletion targets
            // the page where the swipe happened.
            var index = dataPager.PageIndex;
            // Only a left swipe deletes, which reveals the RightSwipeTemplate with the delete
            // icon. Any other swipe direction is ignored.
            if (direction == "Left")
            {
                var response = await pricesVM.DeletePrice(priceTemporal);
                // On a failed delete, nothing is reset and the list is not reloaded.
                if (response)
                {
                    // Closes the swipe and reloads the same page so the deleted item disappears.
                    e.SwipeOffset = 0;
                    dataPager.MoveToPage(index);
                }
            }
        }
        #endregion
    }
}
