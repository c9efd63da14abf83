/*
 * Shows and edits the taxes of one product. The constructor builds an ImpuestosVM from the product
 * and binds the page to it. The delete and add handlers copy the list view's current items into a
 * new List<Impuestos> and pass that copy to the view model.
 */
using System;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImpuestosProductoPage : ContentPage
    {
        private ImpuestosVM impuestosVM;

        public ImpuestosProductoPage(Producto cProduct)
        {
            InitializeComponent();

            impuestosVM = new ImpuestosVM(cProduct);
            BindingContext = impuestosVM;
        }

        private void Delete_Clicked(object sender, EventArgs e)
        {
            // The cast throws unless an Image raised the event, and int.Parse throws unless its
            // ClassId holds an integer.
            var getNumber = (Image)sender;
            var Number = getNumber.ClassId;
            // Serializing and deserializing the ItemsSource gives a new list of new Impuestos
            // objects, separate from the items the list view displays.
            var json = JsonConvert.SerializeObject(ltvTaxes.ItemsSource);
            var newList = JsonConvert.DeserializeObject<System.Collections.Generic.List<Impuestos>>(json);

            impuestosVM.DeleteToList(newList, int.Parse(Number));
        }

        private void Add_Clicked(object sender, EventArgs e)
        {
            var json = JsonConvert.SerializeObject(ltvTaxes.ItemsSource);
            var newList = JsonConvert.DeserializeObject<System.Collections.Generic.List<Impuestos>>(json);
            impuestosVM.SaveListTaxesProduct(newList);
        }

        private void Picker_Tapped(object sender, EventArgs e)
        {
            // Focusing the picker opens its selection list.
            taxesPicker.Focus();
        }
    }
}
