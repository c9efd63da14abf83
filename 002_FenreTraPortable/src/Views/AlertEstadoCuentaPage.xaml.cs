/*
 * Page that stores the creation time in secure storage under "LastDate", then binds an
 * AlertEstadoCuentaVM built from the given estado.
 */
using FenreTra.Portable.ViewModel;
using Plugin.SecureStorage;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertEstadoCuentaPage : ContentPage
    {
        public AlertEstadoCuentaPage(int estado)
        {
            // ToString() uses the device's current culture, so the stored date format varies by
            // locale.
            CrossSecureStorage.Current.SetValue("LastDate", DateTime.Now.ToString());
            this.BindingContext = new AlertEstadoCuentaVM(estado);
            InitializeComponent();
        }
    }
}
