/*
 * Loads the page's compiled XAML, then binds it to a new CrearNotaCreditoVM built from the
 * constructor's name and type.
 */
using FenreTra.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
	public partial class CreateCreditNote : ContentPage
	{
		public CreateCreditNote (string name, string type)
		{
			InitializeComponent ();
            // The page keeps no copy of name or type; only the view model holds them.
            BindingContext = new CrearNotaCreditoVM(name, type);
		}
	}
}
