// Stand-in for Syncfusion's SfListView (Syncfusion.SfListView.XForms): its Children are one ListViewItem per item of ItemsSource, made from ItemTemplate with the item as BindingContext.
// The host platform reports gestures with RaiseItemTapped(item), RaiseItemHolding(item) and RaiseSwipeEnded(item, direction).
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class SfListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).OnItemsSourceChanged(oldValue, newValue));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay);

        // How far a swiped row stays open.
        const double OpenSwipeOffset = 200;

        DataTemplate itemTemplate;
        ListViewItem swipedRow;
        View swipeView;

        public SfListView()
        {
            SelectionController = new SelectionController(this);
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemHoldingEventArgs> ItemHolding;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                Rebuild();
            }
        }

        public DataTemplate LeftSwipeTemplate { get; set; }

        public DataTemplate RightSwipeTemplate { get; set; }

        public bool AllowSwiping { get; set; }

        /// <summary>Height of each row; 0 leaves it to the template.</summary>
        public double ItemSize { get; set; }

        public SelectionController SelectionController { get; set; }

        /// <summary>A tap on the row of the item: raises ItemTapped, then selects the item.</summary>
        public void RaiseItemTapped(object item)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
            SelectedItem = item;
            var row = RowOf(item);
            if (row != null)
            {
                SelectionController?.AnimateSelectedItem(row);
            }
        }

        /// <summary>A long press on the row of the item.</summary>
        public void RaiseItemHolding(object item)
        {
            ItemHolding?.Invoke(this, new ItemHoldingEventArgs(item));
        }

        /// <summary>A finished swipe on the row of the item; ignored unless AllowSwiping is set.</summary>
        public void RaiseSwipeEnded(object item, SwipeDirection direction)
        {
            var row = RowOf(item);
            if (!AllowSwiping || row == null)
            {
                return;
            }
            ResetSwipe(false);
            // A left swipe uncovers the right swipe template, a right swipe the left one.
            var template = direction == SwipeDirection.Left ? RightSwipeTemplate : LeftSwipeTemplate;
            swipedRow = row;
            if (template != null)
            {
                swipeView = Inflate(template, item);
                row.Children.Add(swipeView);
            }
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs(this, row, item, direction, OpenSwipeOffset));
        }

        /// <summary>Closes the open swipe, if any.</summary>
        public void ResetSwipe(bool animated)
        {
            if (swipedRow != null && swipeView != null)
            {
                swipedRow.Children.Remove(swipeView);
            }
            swipedRow = null;
            swipeView = null;
        }

        internal void CloseSwipe(ListViewItem row)
        {
            if (row == swipedRow)
            {
                ResetSwipe(false);
            }
        }

        ListViewItem RowOf(object item)
        {
            return Children.OfType<ListViewItem>().FirstOrDefault(r => Equals(r.BindingContext, item));
        }

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnCollectionChanged;
            }
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        void Rebuild()
        {
            swipedRow = null;
            swipeView = null;
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }
            foreach (var item in ItemsSource)
            {
                var row = new ListViewItem { BindingContext = item };
                if (ItemSize > 0)
                {
                    row.HeightRequest = ItemSize;
                }
                row.Children.Add(Inflate(ItemTemplate, item));
                Children.Add(row);
            }
        }

        View Inflate(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }
            return (View)template.CreateContent();
        }
    }

    /// <summary>The row that holds one item's template view (and its swipe view while swiped).</summary>
    public class ListViewItem : Grid
    {
    }

    /// <summary>Called on the row of each newly selected item.</summary>
    public class SelectionController
    {
        public SelectionController(SfListView listView)
        {
        }

        // A selected row gets no effect of its own here; derived controllers add theirs.
        protected internal virtual void AnimateSelectedItem(ListViewItem selectedListViewItem)
        {
        }
    }

    public enum SwipeDirection
    {
        Left,
        Right
    }

    public class ItemTappedEventArgs : EventArgs
    {
        internal ItemTappedEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        public object ItemData { get; }
    }

    public class ItemHoldingEventArgs : EventArgs
    {
        internal ItemHoldingEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        public object ItemData { get; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        readonly SfListView listView;
        readonly ListViewItem row;
        double swipeOffset;

        internal SwipeEndedEventArgs(SfListView listView, ListViewItem row, object itemData, SwipeDirection direction, double offset)
        {
            this.listView = listView;
            this.row = row;
            ItemData = itemData;
            SwipeDirection = direction;
            swipeOffset = offset;
        }

        public object ItemData { get; }

        public SwipeDirection SwipeDirection { get; }

        /// <summary>Setting it to 0 closes the swipe, also from after an await in the handler.</summary>
        public double SwipeOffset
        {
            get { return swipeOffset; }
            set
            {
                swipeOffset = value;
                if (value == 0)
                {
                    listView.CloseSwipe(row);
                }
            }
        }
    }
}
