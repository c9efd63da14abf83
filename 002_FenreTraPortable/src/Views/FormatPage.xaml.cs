/*
 * Reads a JSON configuration from secure storage when the page is constructed and wraps it in a
 * companies view model that becomes the page's binding context.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormatPage : ContentPage
    {
        public FormatPage()
        {
            InitializeComponent();
            // The value stored under this key must already hold JSON for a Configuration object
            // before this page is built.
            var configuration = JsonConvert.DeserializeObject<Configuration>(CrossSecureStorage.Current.GetValue("ciaConfiguration"));
            this.BindingContext = new CompaniesVM(configuration);


        }
    }
}
