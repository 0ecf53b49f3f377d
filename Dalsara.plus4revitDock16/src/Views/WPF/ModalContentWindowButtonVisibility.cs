/*
 * Value converter that shows or hides a modal dialog's OK, YES and NO buttons. The button name is
 * passed as the converter parameter and the ModalContentModel as the value. Message dialogs show
 * only OK; all other dialogs hide OK and show the rest.
 */
using Dalsara.plus4revitDock16.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System;

namespace Dalsara.plus4revitDock16.Views.WPF
{
   public class ModalContentWindowButtonVisibility: MarkupExtension, IValueConverter
    {

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            try
            {
                if (value != null)
                {
                    ModalContentModel model = value as ModalContentModel;
                    if (model != null && parameter!=null)
                    {
                        string parValue = parameter.ToString();
                     
                       switch(model.Code)
                        {
                            case ModalContentWindowType.Message:
                                {
                                    // Matching is exact and case-sensitive, so a parameter such as
                                    // "ok" or "Cancel" falls through to Visible.
                                    if (parValue == "OK")
                                        return Visibility.Visible;
                                    else if (parValue == "YES")
                                        return Visibility.Collapsed;
                                    else if (parValue == "NO")
                                        return Visibility.Collapsed;
                                    break;
                                }
                            default:
                                {
                                    // For example, a YesNoMessage dialog gets Collapsed for "OK"
                                    // but Visible for "YES" and "NO".
                                    if (parValue == "OK")
                                        return Visibility.Collapsed;
                                    break;
                                }
                        }
                    }
                }
            }catch
            {

            }

            // Default for a null value or parameter, a non-model value, unmatched parameters and
            // swallowed exceptions.
            return Visibility.Visible;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
