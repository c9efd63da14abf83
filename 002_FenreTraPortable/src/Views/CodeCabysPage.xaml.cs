/*
 * Lets the user page through records and pick one. A search tap loads the first five records
 * through the shared view model, and the data pager then requests further pages on demand. Tapping
 * a list item passes it to the view model to save, and tapping an icon image opens its matching
 * picker.
 */
using System;
using FenreTra.Portable.DataPagerColor;
using FenreTra.Portable.Models;
using FenreTra.Portable.ViewModel;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodeCabysPage : ContentPage
    {
        /// <summary>
        /// One view model instance serves as binding context and as the source for every page load
        /// and save.
        /// </summary>
        CodeCabysVM codeCabysVM = new CodeCabysVM();

        public CodeCabysPage()
        {
            InitializeComponent();
            BindingContext = codeCabysVM;

            ltvCodeCabys.SelectionController = new SelectionControllerExt(ltvCodeCabys);
        }

        async void Search_Tapped(object sender, EventArgs e)
        {
            var query = await codeCabysVM.GetCodeCabysPaging(5, 0);
            // Sets the pager's page count from the record total the query reports, using a page
            // size of five.
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(codeCabysVM.Records / 5));
            ltvCodeCabys.ItemsSource = query;
        }

        async void dataPager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            // Fetches the slice the pager asks for, by its page size and start index, and replaces
            // the list contents with it.
            var query = await codeCabysVM.GetCodeCabysPaging(e.PageSize, e.StartIndex);
            dataPager.PageCount = Convert.ToInt32(Math.Ceiling(codeCabysVM.Records / 5));
            ltvCodeCabys.ItemsSource = query;
        }

        void ltvCodeCabys_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            CodeCabys product = new CodeCabys();
            product = (CodeCabys)e.ItemData;
            codeCabysVM.SaveCodeCabys(product);
        }

        void Picker_Tapped(object sender, EventArgs e)
        {
            var image = (Image)sender;
            // The tapped image's ClassId picks which picker gets focus; any other id does nothing.
            if (image.ClassId == "codecabys1")
            {
                codecabys1Picker.Focus();
            }

            if (image.ClassId == "codecabys2")
            {
                codecabys2Picker.Focus();
            }
        }


    }
}
