// Stand-in for Syncfusion's SfAccordion and AccordionItem (Syncfusion.Expander.XForms): a stack of items, each showing its Header above its Content.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.Accordion
{
    /// <summary>Its Children are the BindableLayout's items followed by those added to Items.</summary>
    public class SfAccordion : StackLayout
    {
        public SfAccordion()
        {
            Items.CollectionChanged += OnItemsChanged;
        }

        public ObservableCollection<AccordionItem> Items { get; } = new ObservableCollection<AccordionItem>();

        /// <summary>
        /// Items.Clear() leaves items shown here (Reset has no OldItems), unlike Syncfusion's
        /// SfAccordion.
        /// </summary>
        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (AccordionItem item in e.OldItems ?? new AccordionItem[0])
            {
                Children.Remove(item);
            }
            foreach (AccordionItem item in e.NewItems ?? new AccordionItem[0])
            {
                Children.Add(item);
            }
        }
    }

    /// <summary>Shown expanded: the Header (in HeaderBackgroundColor), then the Content.</summary>
    public class AccordionItem : StackLayout
    {
        public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(AccordionItem), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((AccordionItem)bindable).Arrange());

        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(AccordionItem), Color.Default);

        View header;
        View content;

        public AccordionItem()
        {
            Spacing = 0;
        }

        public View Header
        {
            get { return header; }
            set
            {
                header = value;
                Arrange();
            }
        }

        public View Content
        {
            get { return content; }
            set
            {
                content = value;
                Arrange();
            }
        }

        public Color HeaderBackgroundColor
        {
            get { return (Color)GetValue(HeaderBackgroundColorProperty); }
            set { SetValue(HeaderBackgroundColorProperty, value); }
        }

        /// <summary>Colour of the expand icon, which the stand-in does not draw.</summary>
        public Color IconColor
        {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        /// <summary>
        /// A header tap never collapses the Content here, unlike Syncfusion's AccordionItem.
        /// </summary>
        void Arrange()
        {
            Children.Clear();
            if (header != null)
            {
                header.BackgroundColor = HeaderBackgroundColor;
                Children.Add(header);
            }
            if (content != null)
            {
                Children.Add(content);
            }
        }
    }
}
