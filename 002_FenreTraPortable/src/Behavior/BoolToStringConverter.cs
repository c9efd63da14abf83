/*
 * Maps a bound bool to one of two strings set in XAML, for one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenreTra.Portable.Behavior
{
    internal class BoolToStringConverter : IValueConverter
    {
        public string TrueString { set; get; }
        public string FalseString { set; get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing a null or non-bool value throws; if a string property was never set, the
            // result is null.
            return (bool)value ? TrueString : FalseString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
