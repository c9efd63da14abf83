// Stand-in for Syncfusion's SfDataPager (Syncfusion.SfDataGrid.XForms): pages Source into PagedSource or, once OnDemandLoading has a handler, asks that handler for each page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms.DataPager
{
    public class SfDataPager : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(SfDataPager), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfDataPager)bindable).OnSourceChanged());

        static readonly BindablePropertyKey PagedSourcePropertyKey = BindableProperty.CreateReadOnly(nameof(PagedSource), typeof(IEnumerable), typeof(SfDataPager), null);
        public static readonly BindableProperty PagedSourceProperty = PagedSourcePropertyKey.BindableProperty;

        EventHandler<OnDemandLoadingEventArgs> onDemandLoading;
        bool firstLoadPosted;
        bool loaded;
        int pageIndex;
        int pageCount;

        /// <summary>
        /// Raised for every page shown while a handler is attached: first once the page that
        /// holds the pager has been built (posted to the UI loop when the first handler is added),
        /// then on each MoveToPage or PageIndex change.
        /// </summary>
        public event EventHandler<OnDemandLoadingEventArgs> OnDemandLoading
        {
            add
            {
                onDemandLoading += value;
                if (!firstLoadPosted)
                {
                    firstLoadPosted = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!loaded)
                        {
                            MoveToPage(pageIndex);
                        }
                    });
                }
            }
            remove { onDemandLoading -= value; }
        }

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>The current page of Source (when not loading on demand).</summary>
        public IEnumerable PagedSource
        {
            get { return (IEnumerable)GetValue(PagedSourceProperty); }
        }

        // The app's page counts assume five rows a page, and its pager style sets no size.
        public int PageSize { get; set; } = 5;

        public int PageCount
        {
            get { return pageCount; }
            set
            {
                pageCount = value;
                if (pageIndex > 0 && pageIndex >= value)
                {
                    pageIndex = Math.Max(0, value - 1);
                }
            }
        }

        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                if (value != pageIndex)
                {
                    MoveToPage(value);
                }
            }
        }

        public int NumericButtonCount { get; set; }

        public AppearanceManager AppearanceManager { get; set; }

        /// <summary>Shows page pageIndex (0-based), loading it again even when it is the current one.</summary>
        public void MoveToPage(int pageIndex)
        {
            if (pageIndex < 0 || (pageIndex > 0 && pageIndex >= PageCount))
            {
                return;
            }
            this.pageIndex = pageIndex;
            if (onDemandLoading != null)
            {
                // Paging Source before a handler came does not count as the first on-demand load.
                loaded = true;
                onDemandLoading(this, new OnDemandLoadingEventArgs(pageIndex * PageSize, PageSize));
            }
            else
            {
                SetValue(PagedSourcePropertyKey, Rows().Skip(pageIndex * PageSize).Take(PageSize).ToList());
            }
        }

        IEnumerable<object> Rows()
        {
            return (Source as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
        }

        void OnSourceChanged()
        {
            if (onDemandLoading != null)
            {
                return;
            }
            PageCount = (Rows().Count() + PageSize - 1) / PageSize;
            pageIndex = 0;
            MoveToPage(0);
            // A Source set before the handler is attached does not count as the first load.
            loaded = false;
        }
    }

    public class OnDemandLoadingEventArgs : EventArgs
    {
        internal OnDemandLoadingEventArgs(int startIndex, int pageSize)
        {
            StartIndex = startIndex;
            PageSize = pageSize;
        }

        public int StartIndex { get; }

        public int PageSize { get; }
    }

    /// <summary>Colours of the pager's numeric buttons.</summary>
    public class AppearanceManager
    {
        public virtual Color GetNumericButtonSelectionBackgroundColor()
        {
            return Color.Default;
        }

        public virtual Color GetNumericButtonForegroundColor()
        {
            return Color.Default;
        }
    }
}
