/*
 * Popup page that shows a customer's contacts, bound to a ContactosVM, and passes list edits to
 * that view model. The delete and add handlers copy the list view's current items into a new
 * List<Contactos> through a JSON round trip before handing them over.
 */
using System;

using FenreTra.Portable.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FenreTra.Portable.ViewModel;
using Rg.Plugins.Popup.Pages;
using FenreTra.Portable.Models;
using System.Collections.Generic;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactosCliente : PopupPage
    {
        ContactosVM contactosVM;
        public ContactosCliente(Cliente pCustomer, string title)
        {
            contactosVM = new ContactosVM(pCustomer, title);
            InitializeComponent();
            BindingContext = contactosVM;
        }
        void Delete_Clicked(object sender, EventArgs e)
        {
            var img = (Image)sender;
            // The tapped image's ClassId holds the contact id, and int.Parse throws if it is empty
            // or not numeric.
            string Id = img.ClassId;
            string jsonString = JsonConvert.SerializeObject(ltvContacts.ItemsSource);
            List<Contactos> items = JsonConvert.DeserializeObject<List<Contactos>>(jsonString);
            contactosVM.DeletetoList(items, int.Parse(Id));
        }

        void Add_Clicked(object sender, EventArgs e)
        {
            string jsonString = JsonConvert.SerializeObject(ltvContacts.ItemsSource);
            List<Contactos> items = JsonConvert.DeserializeObject<List<Contactos>>(jsonString);
            contactosVM.SaveListContacts(items);
        }

        async void Close_Clicked(object sender, EventArgs e)
        {
            // Closes this popup through the Rg.Plugins.Popup navigation extension.
            await Navigation.PopPopupAsync();
        }
    }
}
