using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dalsara.plus4revitDock16.Views.WPF
{
    /// <summary>
    /// Hands the bound values on as one object[], the parameter InstallAll takes: {tool group name, grouped view}.
    /// </summary>
    public class ValuesToArray : MarkupExtension, IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            return values.Clone();
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
