/*
 * Backs a help page whose search bar reloads a paged video list: each text change stores the
 * lowercased query under "buscador" in secure storage, fetches the first five matches from the
 * view model and sizes the pager from its record count.
 */
using System;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        HelpVM helpVM = new HelpVM();
        public HelpPage()
        {
            InitializeComponent();
            
            BindingContext = helpVM;
            
            // Removes any query stored by an earlier visit before anything is typed.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }
        public async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar button = (SearchBar)sender;
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Whitespace-only input is cleared and the list reloads unfiltered.
                button.Text = "";
               var  videos = await helpVM.GetVideosPaging("", 5, 0);
                // Example: 12 records gives 12 / 5 = 2.4, rounded up to 3 pages.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(helpVM.Records / (decimal)5));
                ltvVideos.ItemsSource = videos;
            }
            else
            {
               var  videos = await helpVM.GetVideosPaging(e.NewTextValue.ToLower(), 5, 0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(helpVM.Records / (decimal)5));
                ltvVideos.ItemsSource = videos;
            }
        }
    }
}
