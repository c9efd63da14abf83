/*
 * Negates a bound bool for one-way XAML bindings; converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenreTra.Portable.Behavior
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The result is the negation of value in both branches; a null or non-bool value fails
            // to unbox and throws.
            if(parameter != null && parameter.ToString().Equals("Invert"))            
                return (bool)value ? false : true;            
            else
                return (bool)value ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
