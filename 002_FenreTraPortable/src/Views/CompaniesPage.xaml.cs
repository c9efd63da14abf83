/*
 * Shows companies a page at a time, with a search filter, and lets the user pick one. Each
 * keystroke stores the lowercased query and reloads the first page, either unfiltered or filtered,
 * resetting the pager. Tapping an image picks the company at its ClassId position in the shown
 * list. The view model uses that company if it differs from the one stored under "ciaFCL";
 * otherwise it calls GotoTabeedCompany.
 */
using FenreTra.Portable.ViewModel;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.Models;
using System.Collections.ObjectModel;

namespace FenreTra.Portable.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CompaniesPage : ContentPage
	{
		CompaniesVM companiesVM = new CompaniesVM();
		public CompaniesPage()
		{
			InitializeComponent();
			BindingContext = companiesVM;

			// Clears search text kept in secure storage from an earlier visit.
			CrossSecureStorage.Current.DeleteKey("buscador");
		}

		public void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			var searchBar = (SearchBar)sender;

			CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());

			if (string.IsNullOrWhiteSpace(e.NewTextValue))
			{
				// Whitespace-only input is reset to empty, so the box matches the unfiltered list.
				searchBar.Text = "";
				ObservableCollection<Company> companies = companiesVM.GetPaginCompanies(0);
				dataPager.PageCount = Convert.ToInt32(Math.Ceiling(companiesVM.Records / 5));
				ltvCompanies.ItemsSource = companies;
				dataPager.PageIndex = 0;
			}
			else
			{
				ObservableCollection<Company> companies = companiesVM.SearchtoList(e.NewTextValue.ToLower(), 0);
				dataPager.PageCount = Convert.ToInt32(Math.Ceiling(companiesVM.Records / 5));
				dataPager.PageIndex = 0;
				ltvCompanies.ItemsSource = companies;

			}
		}
		private async void UseorEdit_Clicked(object sender, EventArgs e)
		{
			Image button = (Image)sender;
			string classId = button.ClassId;
			
			// The JSON round trip turns the bound source into an indexable List<Company>.
			string jsonData = JsonConvert.SerializeObject(ltvCompanies.ItemsSource);
			List<Company> listCompanies = JsonConvert.DeserializeObject<List<Company>>(jsonData);
			
			if (listCompanies[int.Parse(classId)].Cia_id != long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")))
			{
				companiesVM.UseCompany(listCompanies[int.Parse(classId)]);
			}
			else
			{
				companiesVM.GotoTabeedCompany();
				return;
			}

		}
	}
}
