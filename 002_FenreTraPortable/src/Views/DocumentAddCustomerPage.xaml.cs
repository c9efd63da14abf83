/*
 * A customer-picking page with a paged list bound to a view model. Typing in the search bar saves
 * the text under a secure-storage key, loads the first page of five matching customers from the
 * view model, and resets the pager's page count from the view model's Records total. The
 * constructor deletes that key, so each new page starts with no saved search. Tapping a list entry
 * hands that customer to the view model.
 */
using System;
using Plugin.SecureStorage;
using Xamarin.Forms;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Acr.UserDialogs;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using SuaveControls.FloatingActionButton;

namespace FenreTra.Portable.Views
{
    public partial class DocumentAddCustomerPage : ContentPage
    {
        /// <summary>
        /// One instance is both the binding context and the target of the tap and search handlers,
        /// so they share its state.
        /// </summary>
        private DocumentAddCustomerVM documentAddCustomerVM = new DocumentAddCustomerVM();

		#region Constructor
		public DocumentAddCustomerPage()
        {
            InitializeComponent();

            BindingContext = documentAddCustomerVM;

            ltvCustomers.SelectionController = new DataPagerColor.SelectionControllerExt(ltvCustomers);

            //borrar dato guardado************
            CrossSecureStorage.Current.DeleteKey("buscador");
        }
        #endregion

        #region Metodos y eventos
        private void ListView_ItemTappedEventArgs(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var u = e.ItemData as Cliente;
            // The "as" cast yields null when the tapped item is not a Cliente, and that null is
            // passed on unchanged.
            documentAddCustomerVM.selectCustomer(u);
        }
        public async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar button = (SearchBar)sender;

            //guardar dato************
            CrossSecureStorage.Current.SetValue("buscador", e.NewTextValue);

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Turns whitespace-only text into an empty string, which can fire this handler
                // again with an empty value.
                button.Text = "";
                // Empty filter, page size 5, page index 0.
                var customers = await documentAddCustomerVM.GetCustomersPaging("", 5, 0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(documentAddCustomerVM.Records / 5));
                ltvCustomers.ItemsSource = customers;
            }
            else
            {
                // The filter is lowercased, and every new search restarts at the first page.
                var customers = await documentAddCustomerVM.GetCustomersPaging(e.NewTextValue.ToLower(), 5, 0);
                dataPager.PageCount = Convert.ToInt32(Math.Ceiling(documentAddCustomerVM.Records / 5));
                ltvCustomers.ItemsSource = customers;
            }
        }
        #endregion
    }
}
