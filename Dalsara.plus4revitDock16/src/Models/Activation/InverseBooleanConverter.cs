/*
 * Negates a bool for one-way bindings and rejects any target type other than bool; converting back
 * isn't supported.
 */
using System;
using System.Windows.Data;

namespace Dalsara.plus4revitDock16.Models.Activation
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The target type is checked before the value. A null value then throws when unboxed.
            if (targetType != typeof(bool))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
