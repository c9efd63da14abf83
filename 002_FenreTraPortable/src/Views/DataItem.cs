/*
 * Builds a sample list entry from one name, deriving both titles and descriptions in the
 * constructor, so later changes to Name leave them unchanged.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenreTra.Portable.Views
{
    public class DataItem
    {
        private string dummyText = "Lorem ipsum dolor sit amet, consectetur adipiscing elit.";
        public DataItem(string name)
        {
            Name = name;
            ShortTitle = Name;
            LongTitle = Name + ": " + dummyText;
            ShortDescription = "This is description of " + ShortTitle;
            // For "Data Item 3" this gives "This is description of Data Item 3. " followed by the
            // filler sentence.
            LongDescription = "This is description of " + ShortTitle + ". " + dummyText;
            // The image is looked up by its embedded resource name.
            ImagePath = ImageSource.FromResource("FenreTra.Portable.Views.SampleData.placeholder.png");
        }

        public string Name { get; set; }

        public string ShortTitle { get; set; }

        public string LongTitle { get; set; }

        public string ShortDescription { get; set; }

        public string LongDescription { get; set; }

        public ImageSource ImagePath
        {
            get; set;
        }
    }
}
