/*
 * Style selector that gives every item StatusAsButtonsStyle, regardless of the item or its
 * container.
 */
using Dalsara.plus4revitDock16.Models.Activation;
using System.Windows;
using System.Windows.Controls;

namespace Dalsara.plus4revitDock16.Views.WPF
{
    public class StatusButtonStyleSelector : StyleSelector
    {
        public Style StatusAsButtonsStyle { get; set; }
        public Style StatusAsImageButtonsStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            try
            {

                return this.StatusAsButtonsStyle;
              

               

            }
            catch { }
            // Reached only if the try block throws, handing selection to the base StyleSelector.
            return base.SelectStyle(item, container);
        }


    }
}
