using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    public partial class GeneralsCompanyPage : ContentPage
    {
    }
}
