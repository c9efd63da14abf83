/*
 * Shows category reports in a Syncfusion list bound to one view model instance, and passes a
 * tapped report's caregoria_nombre to that view model's GotoReports.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoryReportsPage : ContentPage
	{
		CategoryReportsVM categoryReportsVM = new CategoryReportsVM();
		public CategoryReportsPage()
		{
			InitializeComponent();

			this.BindingContext = categoryReportsVM;

		}

		private void ltvCategoryReports_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
		{
			// The cast assumes every list item is a Reports; any other item type throws
			// InvalidCastException.
			Reports selectedReport = (Reports)e.ItemData;
			categoryReportsVM.GotoReports(selectedReport.caregoria_nombre);
		}
	}
}
