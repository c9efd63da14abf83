// Stand-in for Syncfusion's SfDataGrid (Syncfusion.SfDataGrid.XForms): shows a header row and one text row per item of ItemsSource, the columns' MappingName values joined by " | ".
// The host platform reports a tap with RaiseGridTapped(rowIndex), where the header is row 0 and the item at index i is row i + 1.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Syncfusion.GridCommon.ScrollAxis;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public class SfDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfDataGrid)bindable).OnItemsSourceChanged(oldValue, newValue));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfDataGrid), null, BindingMode.TwoWay);

        readonly StackLayout rows = new StackLayout();

        public SfDataGrid()
        {
            Content = rows;
            Columns.CollectionChanged += (sender, e) => Rebuild();
        }

        public event EventHandler<GridTappedEventArgs> GridTapped;

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();

        /// <summary>Also shows the items' other public properties as columns after Columns.</summary>
        public bool AutoGenerateColumns { get; set; } = true;

        /// <summary>
        /// Only stored here, so rows keep ItemsSource's order, whereas in Syncfusion's grid this
        /// lets a header tap sort by that column.
        /// </summary>
        public bool AllowSorting { get; set; }

        public ColumnSizer ColumnSizer { get; set; }

        /// <summary>
        /// Only stored here, so a tap never changes SelectedItem, whereas Syncfusion's grid selects
        /// a tapped row unless the mode is None.
        /// </summary>
        public SelectionMode SelectionMode { get; set; }

        /// <summary>
        /// Only stored here: the rows sit in a StackLayout that does not scroll, unlike
        /// Syncfusion's grid, so there is nothing to bounce.
        /// </summary>
        public VerticalOverScrollMode VerticalOverScrollMode { get; set; }

        /// <summary>A tap on row rowIndex (0 is the header).</summary>
        public void RaiseGridTapped(int rowIndex)
        {
            var items = Items();
            var rowData = rowIndex >= 1 && rowIndex <= items.Count ? items[rowIndex - 1] : null;
            GridTapped?.Invoke(this, new GridTappedEventArgs(rowData, new RowColumnIndex(rowIndex)));
        }

        List<object> Items()
        {
            return (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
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
            var items = Items();
            // Each column: its header and a property of the item.
            var columns = Columns.Where(c => !c.IsHidden).Select(c => new { Header = c.HeaderText ?? c.MappingName, c.MappingName }).ToList();
            if (AutoGenerateColumns && items.Count > 0)
            {
                var mapped = new HashSet<string>(Columns.Select(c => c.MappingName));
                columns.AddRange(items[0].GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetIndexParameters().Length == 0 && !mapped.Contains(p.Name))
                    .Select(p => new { Header = p.Name, MappingName = p.Name }));
            }
            rows.Children.Clear();
            rows.Children.Add(new Label { Text = string.Join(" | ", columns.Select(c => c.Header)) });
            foreach (var item in items)
            {
                rows.Children.Add(new Label { Text = string.Join(" | ", columns.Select(c => item.GetType().GetProperty(c.MappingName)?.GetValue(item))) });
            }
        }
    }

    public class GridColumn : BindableObject
    {
        public string HeaderText { get; set; }

        /// <summary>The name of the item property the column shows.</summary>
        public string MappingName { get; set; }

        public bool IsHidden { get; set; }
    }

    public class GridTextColumn : GridColumn
    {
    }

    /// <summary>
    /// Each of these enums has a single member here, while Syncfusion's own enums offer more
    /// choices.
    /// </summary>
    public enum ColumnSizer
    {
        Star
    }

    public enum SelectionMode
    {
        None
    }

    public enum VerticalOverScrollMode
    {
        Bounce
    }

    public class GridTappedEventArgs : EventArgs
    {
        internal GridTappedEventArgs(object rowData, RowColumnIndex rowColumnIndex)
        {
            RowData = rowData;
            RowColumnIndex = rowColumnIndex;
        }

        /// <summary>The tapped row's item; null for the header.</summary>
        public object RowData { get; }

        public RowColumnIndex RowColumnIndex { get; }
    }

    public class GridSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; } = new List<object>();
    }
}

namespace Syncfusion.GridCommon.ScrollAxis
{
    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex)
        {
            RowIndex = rowIndex;
        }

        public int RowIndex { get; }
    }
}

// Stand-in for a namespace of Syncfusion.SfDataGrid.XForms that the app imports without using a type from it.
namespace Syncfusion.Data.Extensions
{
    internal static class NamespaceMarker
    {
    }
}
