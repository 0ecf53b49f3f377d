/*
 * Maps LastActivationSucceeded to a colour name for the result text: true gives "Green", while
 * false or null gives "Red". Converting back isn't supported.
 */
using System;
using System.Windows.Data;

namespace Dalsara.plus4revitDock16.Models.Activation
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class BooleanErrorMessageColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "Red";
            }
            // A non-bool value throws InvalidCastException here.
            bool lastActivationSucceeded = (bool)value;
            if (!lastActivationSucceeded)
            {
                return "Red";
            }

            return "Green";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
