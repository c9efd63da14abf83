/*
 * A product page that binds to a view model built from the given Producto, opens a family or
 * subfamily picker when its image is tapped, and reloads subfamilies whenever a picker's selection
 * changes.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FenreTra.Portable.ViewModel;
using FenreTra.Portable.Models;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddProductoInventariosPage : ContentPage
    {
        AddProductoInventariosVM vm;
        public AddProductoInventariosPage(Producto p)
        {
            // The view model exists and is set as BindingContext before InitializeComponent, so
            // XAML bindings resolve against it as soon as they are created.
            vm = new AddProductoInventariosVM(p);
            BindingContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// The tapped image's ClassId chooses which picker gets focus; any other ClassId does
        /// nothing.
        /// </summary>
        private void Picker_Tapped(object sender, EventArgs e)
        {
            Image img = (Image)sender;
            if (img.ClassId == "family")
            {
                FamiliaPicker.Focus();
            }
            if (img.ClassId == "subfamily")
            {
                SubfamiliaPicker.Focus();
            }
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Picker picker = sender as Picker;
                // With no selection the index is -1, so this throws, GetSubfamilias is skipped and
                // the message goes to the console.
                var temp = picker.Items[picker.SelectedIndex];
                vm.GetSubfamilias();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            
        }
    }
}
