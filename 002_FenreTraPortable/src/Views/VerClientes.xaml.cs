/*
 * Shows a paged, searchable list of customers backed by ClientesVM, five per page. From the list
 * the user can open a customer for editing, see its contacts in a popup, and activate or
 * deactivate it by swiping. The search text is kept in lowercase in secure storage under
 * "buscador": the constructor clears it, the search handler writes it, and later OnAppearing calls
 * restore it. After a change, the pager is moved back to its current page so that page reloads
 * under the same filter.
 */
using System;
using System.Collections.Generic;
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SwipeEndedEventArgs = Syncfusion.ListView.XForms.SwipeEndedEventArgs;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerClientes : ContentPage
    {
        /// <summary>
        /// Counts OnAppearing calls so the first one, during initial display, skips the reload.
        /// </summary>
        ClientesVM clientesVM = new ClientesVM();
        int count = 0;
        public VerClientes()
        {
            InitializeComponent();
            this.BindingContext = clientesVM;
            ltvCustomers.SelectionController = new SelectionControllerExt(ltvCustomers);
            // Clears any filter left from an earlier visit so the first load is unfiltered.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }

        private void ListView_ItemTappedEventArgs(object sender, ItemTappedEventArgs e)
        {
            clientesVM.GotoEditCustomer((Models.Cliente)e.ItemData);
        }


        async void Contacts_Clicked(object sender, EventArgs e)
        {
            var button = sender as Image;
            var classId = button.ClassId;
            // Round-trips the bound items through JSON to get a typed list of Cliente. The image's
            // ClassId is parsed as the row's index in that list, so it must hold an integer within
            // range.
            var jsonData = JsonConvert.SerializeObject(this.ltvCustomers.ItemsSource);
            var listCustomers = JsonConvert.DeserializeObject<List<Models.Cliente>>(jsonData);
            var customerContacts = listCustomers[int.Parse(classId)];
            ContactosCliente contactscustomerPage = new ContactosCliente(customerContacts, Languages.ContactsCustomer + customerContacts.nombre);
            // When the popup closes, OnAppearing is called directly to restore the filter and
            // refresh the current page.
            contactscustomerPage.Disappearing += (sender2, e2) =>
            {
                OnAppearing();
            };

            await Navigation.PushPopupAsync(contactscustomerPage);
        }


        //METODO DE BUSQUEDA
        public async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var button = sender as SearchBar;

            // Stored before the fetch; null text is saved as an empty string.
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());

            // Whitespace-only text counts as empty: the bar is cleared and the unfiltered first
            // page is loaded, with a page size of 5 and an offset of 0.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                button.Text = "";
                var customerData = await clientesVM.GetCustomersPaging("", 5, 0);
                // The page count comes from the record count the view model holds after the fetch,
                // divided by the page size of 5.
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(clientesVM.Records / 5));
                ltvCustomers.ItemsSource = customerData;
            }
            else
            {
                var customerData = await clientesVM.GetCustomersPaging(e.NewTextValue.ToLower(), 5, 0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(clientesVM.Records / 5));
                ltvCustomers.ItemsSource = customerData;
            }
        }

        //METODO QUE SE EJECUTA CUANDO REGREAMOS A LA VISTA
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (count != 0)
            {
                ltvCustomers.SelectedItem = null;
                // The lookup pages share "buscador": the list takes back its own text.
                CrossSecureStorage.Current.SetValue("buscador", search.Text?.ToLower() ?? "");
                // Moving to the index the pager already shows makes it reload that page with the
                // restored filter, for example after an edit.
                var pageIndex = dataPager.PageIndex;
                dataPager.MoveToPage(pageIndex);
            }
            count++;
        }

        private async void ltvCustomers_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            var customerTemporal = (Models.Cliente)e.ItemData;
            string direction = e.SwipeDirection.ToString();
            // Kept so that a successful change reloads the same page.
            int index = dataPager.PageIndex;

            // A right swipe on an inactive customer activates it; the page reloads only if the
            // call returns true.
            if (direction == "Right" && !customerTemporal.estado)
            {
                var response = await clientesVM.ActivateCustomer(customerTemporal);
                if (response)
                {
                    e.SwipeOffset = 0;
                    dataPager.MoveToPage(index);
                }
                return;
            }
            // A left swipe on an active customer goes to DeleteorInactiveCustomer, with the same
            // reload on success.
            if (direction == "Left" && customerTemporal.estado)
            {
                var response = await clientesVM.DeleteorInactiveCustomer(customerTemporal);
                if (response)
                {
                    e.SwipeOffset = 0;
                    dataPager.MoveToPage(index);
                }
                return;
            }
            // A right swipe on an already active customer snaps back and shows a message instead.
            if (direction == "Right")
            {
                e.SwipeOffset = 0;
                await App.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageActivateCustomer, Languages.Accept);
                return;
            }
            // Any other case, such as a left swipe on an inactive customer, also snaps back with a
            // message.
            e.SwipeOffset = 0;
            await App.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageInactivatedCustomer, Languages.Accept);
        }
    }
}
