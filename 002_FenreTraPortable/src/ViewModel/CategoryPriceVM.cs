/*
 * Loads one page of price categories for a picker screen and returns the chosen one to the
 * previous page through secure storage. GetCategoryPricesPaging fetches a page via the Prices
 * model with the stored company id and token, replacing CategoryPrice and setting Records to the
 * server total. SavePrice keeps only the id and name of the picked price as JSON under
 * "CategoryPrice" and pops the page.
 */
using Acr.UserDialogs;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using FenreTra.Portable.Helpers;

namespace FenreTra.Portable.ViewModel
{
    public class CategoryPriceVM : INotifyPropertyChanged
    {
        private ObservableCollection<Prices> categoryPrice = null;

        /// <summary>
        /// Total count reported by the server, not the size of the current page.
        /// </summary>
        private decimal records = 0;

        public string Cia_id { get; set; }

        public ObservableCollection<Prices> CategoryPrice
        {
            get { return categoryPrice; }
            set
            {
                categoryPrice = value;
                OnPropertyChanged(nameof(CategoryPrice));
            }
        }

        public decimal Records
        {
            get { return records; }
            set
            {
                records = value;
                OnPropertyChanged(nameof(Records));
            }
        }

        public CategoryPriceVM()
        {
            this.Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL", null);
        }

        /// <summary>
        /// busqueda, cantidad and indice go unchanged to GetListPrices; each call swaps in a new
        /// collection rather than appending to the old one.
        /// </summary>
        public async Task<ObservableCollection<Prices>> GetCategoryPricesPaging(string busqueda = "", int cantidad = 5, int indice = 0)
        {
            try
            {
                Prices price = new Prices();
                // Parsing sits inside the try, so a missing or non-numeric company id ends in the
                // catch and yields an empty list.
                price.Cia_id = long.Parse(Cia_id);
                price.Token = CrossSecureStorage.Current.GetValue("tokenFCL", null);
                var res = await price.GetListPrices(busqueda, cantidad, indice);
                this.CategoryPrice = new ObservableCollection<Prices>(res.Obj);
                this.Records = res.Total;
                return this.CategoryPrice;
            }
            catch (Exception)
            {
                // On failure neither CategoryPrice nor Records changes, so the previous page stays
                // bound while the caller gets an empty collection.
                return new ObservableCollection<Prices>();
            }
        }

        /// <summary>
        /// Async void: the caller cannot await it, and the popped page reads the choice back from
        /// the "CategoryPrice" key.
        /// </summary>
        public async void SavePrice(Prices price)
        {
            Prices typeCategoryPrice = new Prices
            {
                precio_id = price.precio_id,
                nombre = price.nombre,
            };
            var categoryPrice = JsonConvert.SerializeObject(typeCategoryPrice);
            CrossSecureStorage.Current.SetValue("CategoryPrice", categoryPrice);
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
