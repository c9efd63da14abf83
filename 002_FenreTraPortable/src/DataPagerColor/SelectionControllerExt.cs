/*
 * Adds a fade-in to list view selection. After the base animation runs, the selected item is
 * hidden and then faded back to full opacity over three seconds.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace FenreTra.Portable.DataPagerColor
{
    public class SelectionControllerExt : SelectionController
    {
        public SelectionControllerExt(SfListView listView) : base(listView)
        {
        }

        protected override void AnimateSelectedItem(ListViewItem selectedListViewItem)
        {
            base.AnimateSelectedItem(selectedListViewItem);

            // Opacity must drop to 0 first, or the fade has nothing to show. FadeTo is not
            // awaited, so the method returns while the animation runs.
            selectedListViewItem.Opacity = 0;
            selectedListViewItem.FadeTo(1, (uint)3000, Easing.SinInOut);
        }
    }
}
