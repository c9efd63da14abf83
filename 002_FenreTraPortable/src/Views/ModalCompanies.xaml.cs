/*
 * Shows a modal page that lists companies one page at a time, lets the user filter them with a
 * search bar and saves the company whose image is tapped. Each text change stores the lowercased
 * search text, reloads the first page (filtered or not) from the view model and resets the pager
 * from its record count. A tap maps the image's ClassId to a position in the list shown at that
 * moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModalCompanies : ContentPage
    {
        CompaniesVM companiesVM { get; set; } = new CompaniesVM();
        public ModalCompanies()
        {
            InitializeComponent();
            BindingContext = companiesVM;

            // limpia el store del key buscador
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        // ESCUCHA EL EVENTO DEL TEXTCHAR
        public void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar searchBar = (SearchBar)sender;

            // guarda el texto buscado
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                searchBar.Text = "";

                // paginacion
                ObservableCollection<Company> listCompanies = companiesVM.GetPaginCompanies(0);
                // Page count is Records divided by 5, passed through Math.Ceiling.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(companiesVM.Records / 5));
                ltvModalCompanies.ItemsSource = listCompanies;
            }
            else
            {
                // paginacion
                ObservableCollection<Company> listCompanies = companiesVM.SearchtoList(e.NewTextValue.ToLower(),0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(companiesVM.Records / 5));
                ltvModalCompanies.ItemsSource = listCompanies;
            }
        }

        private async void CiaSelected_Clicked(object sender, EventArgs e)
        {
            Image button = (Image)sender;
            var ClassId = button.ClassId;

            // Round-tripping through JSON turns the current ItemsSource into an indexable
            // List<Company>.
            var jsonData = JsonConvert.SerializeObject(this.ltvModalCompanies.ItemsSource);
            List<Company> listCompanies = JsonConvert.DeserializeObject<List<Company>>(jsonData);   

            // ClassId must be an integer index into the list shown now; other values make
            // int.Parse or the indexer throw.
            companiesVM.SaveCiaInventarios(listCompanies[int.Parse(ClassId)]);
        }
    }
}
