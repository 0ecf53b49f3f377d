/*
 * Shows an element when the bound bool is false and hides it when true, by chaining
 * InverseBooleanConverter into WPF's BooleanToVisibilityConverter.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dalsara.plus4revitDock16.Models.Activation
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class InverseBooleanVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// One instance of each converter is reused for every conversion.
        /// </summary>
        readonly InverseBooleanConverter _inverseBooleanConverter = new InverseBooleanConverter();
        readonly BooleanToVisibilityConverter _booleanToVisibilityConverter = new BooleanToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // typeof(bool) is passed instead of targetType so the inner converter's target check
            // passes. True becomes false, which BooleanToVisibilityConverter turns into Collapsed;
            // false ends as Visible.
            var inv = _inverseBooleanConverter.Convert(value, typeof(bool), parameter, culture);
            return _booleanToVisibilityConverter.Convert(inv, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
