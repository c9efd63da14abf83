// Stand-in for Syncfusion's SfRadioButton and SfRadioGroup (Syncfusion.Buttons.XForms): checking a button unchecks the others of its group; every change raises StateChanged.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfRadioButton : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfRadioButton), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((SfRadioButton)bindable).OnIsCheckedChanged((bool?)newValue));

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string Text { get; set; }

        public double FontSize { get; set; }

        void OnIsCheckedChanged(bool? isChecked)
        {
            if (isChecked == true && Parent is SfRadioGroup group)
            {
                foreach (var other in group.Children.OfType<SfRadioButton>().Where(b => b != this))
                {
                    other.IsChecked = false;
                }
            }
            StateChanged?.Invoke(this, new StateChangedEventArgs(isChecked));
        }
    }

    /// <summary>Holds SfRadioButtons of which at most one is checked.</summary>
    public class SfRadioGroup : StackLayout
    {
    }

    public class StateChangedEventArgs : EventArgs
    {
        internal StateChangedEventArgs(bool? isChecked)
        {
            IsChecked = isChecked;
        }

        public bool? IsChecked { get; }
    }
}

// Stand-in for a namespace of Syncfusion.Buttons.XForms that the app imports without using a type from it.
namespace Syncfusion.Buttons.XForms
{
    internal static class NamespaceMarker
    {
    }
}
