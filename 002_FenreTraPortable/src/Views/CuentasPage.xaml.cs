using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CuentasPage : ContentPage
    {
         /// <summary>
         /// Builds a fresh LoginVM holding Usuario, Cuentas and the "remember me" choice from the
         /// caller, so other state on the passed view model is not carried over.
         /// </summary>
         public CuentasPage(LoginVM usuario)
        {
            InitializeComponent();
            BindingContext = new LoginVM()
            {
                Usuario = usuario.Usuario,
                Cuentas = usuario.Cuentas,
                IsChecked = usuario.IsChecked
            };
        }


    }

}
