/*
 * Shows a searchable, paged list of economic activity codes and saves the one the user taps
 * through the view model. The search text is kept in secure storage under "buscador", so later
 * pager loads reuse the same filter. The constructor clears that key before any search or page
 * load.
 */
using System;
using FenreTra.Portable.Models;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.ViewModel;
using FenreTra.Portable.DataPagerColor;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodeActivityPage : ContentPage
    {   

        /// <summary>
        /// Bound to the page and used by every fetch; its Records value is read after each fetch to
        /// size the pager.
        /// </summary>
        private CodeActivityVM codeActivityVM = new CodeActivityVM();

        public CodeActivityPage()
        {
            InitializeComponent();
            BindingContext = codeActivityVM;
            ltvCodeActivity.SelectionController = new SelectionControllerExt(ltvCodeActivity);
            // Drops a filter left from an earlier visit, so the first pager load is unfiltered.
            CrossSecureStorage.Current.DeleteKey("buscador");
        }
        
        private async void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            CrossSecureStorage.Current.SetValue("buscador", (e.NewTextValue ?? "").ToLower());

            // A new search restarts at the first page: five items, starting at index 0.
            var result = await codeActivityVM.GetCodeActivityPaging((e.NewTextValue ?? "").ToLower(), 5, 0);
            var decAcm = Convert.ToDecimal(codeActivityVM.Records);

            // Pages are rounded up, e.g. 12 records / 5 = 2.4, which becomes 3 pages.
            this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling(decAcm / 5));
            ltvCodeActivity.ItemsSource = result;
        }

        private void ltvCodeActivity_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var objToSave = e.ItemData as gen_actividadesEconomicas;
            // The tapped code and name are copied into both the top level and the nested activity.
            CodeActivity codeActivity = new CodeActivity()
            {
                codigo = objToSave.codigo,
                nombre = objToSave.nombre,
                gen_actividadesEconomicas = new CodeActivity.ActivityEconomic()
                {
                    codigo = objToSave.codigo,
                    nombre = objToSave.nombre
                }
            };
            codeActivityVM.SaveActivity(codeActivity);
        }

        private async void dataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            string search = string.Empty;
            // A missing or empty stored value leaves the search empty.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("buscador")))
            {
                search = CrossSecureStorage.Current.GetValue("buscador");
            }
            var result = await codeActivityVM.GetCodeActivityPaging(search, e.PageSize, e.StartIndex);
            var decAcm = Convert.ToDecimal(codeActivityVM.Records);

            // Uses five items per page, as the search handler does.
            this.dataPager.PageCount = Convert.ToInt32(Math.Ceiling(decAcm / 5));
            ltvCodeActivity.ItemsSource = result;
        }
    }
}
