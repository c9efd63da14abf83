using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Internals;

namespace FenreTra.Portable.Views
{
    public class ViewModel
    {
        /// <summary>
        /// Initializes a new instance of the ViewModel class.
        /// </summary>
        public ViewModel()
        {
            // Twenty items are built once per instance; replacing Items swaps the whole
            // collection, which bindings see only if notified.
            Items = GenerateData(20);
        }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        public ObservableCollection<DataItem> Items
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the info.
        /// </summary>
        public IEnumerable Info
        {
            get;
            // Info is never assigned here, so it stays null unless set within the assembly.
            internal set;
        }

        // create list
        private ObservableCollection<DataItem> GenerateData(int itemsCount)
        {
            var dataItems = new ObservableCollection<DataItem>();
            for (int i = 1; i <= itemsCount; i++)
            {
                // Numbering starts at 1, giving names "Data Item 1" through "Data Item 20" for a
                // count of 20.
                dataItems.Add(new DataItem("Data Item " + i));
            }
            return dataItems;
        }
    }
}
