using Xamarin.Forms;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;

namespace FenreTra.Portable.Views
{
    ///<summary>
    ///Page to display add product price form
    ///</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddProductPricePage : ContentPage
    {
        #region Vars
        private AddProductPriceVM addProductPriceVM;
        #endregion

        #region Methods
        /// <summary>
        /// Initialize default values for AddProductPricePage
        /// <param name="price">The ProductPrice object reference</param>
        /// <param name="producto">The Product object reference</param>
        /// </summary>
        public AddProductPricePage(Prices price = null, Producto producto = null, long precio_id = 0)
        {
            InitializeComponent();

            // A given price wins, and producto and precio_id are ignored; otherwise both pass
            // through as given, even their null and zero defaults.
            if (price == null)
            {
                addProductPriceVM = new AddProductPriceVM(producto, precio_id);
            }
            else
            {
                addProductPriceVM = new AddProductPriceVM(price);
            }

            // The XAML's Title, Name, Price, IsEnabled and save command bindings resolve against
            // this VM.
            this.BindingContext = addProductPriceVM;
        }
        #endregion
    }
}
