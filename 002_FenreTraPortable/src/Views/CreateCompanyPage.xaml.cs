/*
 * A page whose bindings use one CompaniesVM instance, and which calls that view model's country
 * and coin methods each time it appears.
 */
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class CreateCompanyPage : ContentPage
  {
    CompaniesVM companiesVM = new CompaniesVM();
       
    public CreateCompanyPage()
    {
      InitializeComponent();
      BindingContext = companiesVM;
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      // This runs on every appearance, not only on construction, so returning to the page calls
      // both methods again on the same view model.
      companiesVM.GetCountriesAftertoSelect();
      companiesVM.GetCoinAdd();
    }
  }
}
