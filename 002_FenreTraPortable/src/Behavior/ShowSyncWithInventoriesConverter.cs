/*
 * Value converter that decides, from a Producto and a Switch passed as the converter parameter,
 * whether a product row shows its inventory sync element. It returns true only when the switch is
 * on and the product is not a service, and false in every other case.
 */
using FenreTra.Portable.Models;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenreTra.Portable.Behavior
{
    public class ShowSyncWithInventoriesConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value that is not a Producto, a parameter that is not a Switch, or a null
                // parameter throws inside the try block and yields false.
                Producto product = (Producto)value;
                var switchInventory = (Switch) parameter;
                if (product == null)
                {
                    return false;
                }

                // verificar en el configuraciones, si está "encendido" el parámetro 
                if (switchInventory.IsToggled == true)
                {
                    // With the switch on, a service product (esServicio true) returns false and
                    // any other product returns true.
                    if (!product.esServicio) return true;
                    return false;
                }

                return false;
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Conversion runs only one way, so a binding that writes back to the source gets
        /// NotImplementedException.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
