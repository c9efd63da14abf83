/*
 * Shows inventories bound to one view model. Each time the page appears it reads a flag from
 * secure storage, saves inventory data when the flag is true, and then sets IsRefreshing. The two
 * button handlers push child pages and call OnAppearing when those pages disappear, so the flag
 * check and refresh run again on return.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.ViewModel;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoriesPage : ContentPage
    {
        InventoriesVM vm;

        public InventoriesPage()
        {
            InitializeComponent();
            // Created once per page instance and reused by every OnAppearing call.
            vm = new InventoriesVM();
            this.BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //Verificar si guarda a la fuerza
            var ConfirmSaveConfigInventories = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("ConfirmSaveConfigInventarios", null);
            // A missing or empty stored value is read as "false", so nothing is saved.
            var ConfirSaveInventories = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(string.IsNullOrEmpty(ConfirmSaveConfigInventories) ? "false" : ConfirmSaveConfigInventories);

            if (ConfirSaveInventories)
            {
                vm.SaveDataInventories();
            }

            // Set after the optional save, so a refresh is requested once any save has run.
            vm.IsRefreshing = true;
        }


        private async void Provider_Clicked(object sender, EventArgs e)
        {            
            var page = new ProviderPage();
            page.Disappearing += (sender2, e2) =>
           {
               OnAppearing();
           };
            await Navigation.PushAsync(page);
        }

        private async void Company_Clicked(object sender, EventArgs e)
        {
            var page = new ModalCompanies();
            page.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };
            await Navigation.PushAsync(page);
        }
    }
}
