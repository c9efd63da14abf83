/*
 * Shows a company's general details: reads a JSON company from secure storage and binds the page
 * to a view model built from it.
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
    public partial class GeneralsCompanyPage : ContentPage
    {

        public GeneralsCompanyPage()
        {
            InitializeComponent();
            // The company is expected under the "ciaGetOne" key, with no fallback if it is absent.
            var company = JsonConvert.DeserializeObject<Company>(CrossSecureStorage.Current.GetValue("ciaGetOne", null));
            this.BindingContext = new CompaniesVM(company);
        }
    }
}
