/*
 * Builds a page that fetches products for the company id and token kept in secure storage and
 * shows them in a data pager.
 */
using System;
using System.Collections.Generic;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Productos : ContentPage
    {
        public List<Producto> productos { get; set; }
        public Productos()
        {
            productos = new List<Producto>();
            InitializeComponent();
            CargarProductos();
            BindingContext = new CrearFacturaVM();

        }

        /// <summary>
        /// The constructor does not await this, so the page appears before products arrive;
        /// long.Parse throws if the stored company id is not numeric.
        /// </summary>
        public async void CargarProductos()
        {
            Producto prod = new Producto
            {
                Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                Token = CrossSecureStorage.Current.GetValue("tokenFCL"),
            };
            productos = new List<Producto>(await prod.GetProducts());

            // The pager's source is set in code rather than through the view model binding.
            dataPagerProductos.Source = productos;

        }


    }
}
