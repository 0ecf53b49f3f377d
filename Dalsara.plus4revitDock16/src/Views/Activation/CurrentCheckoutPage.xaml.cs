/*
 * Code-behind for a WPF page whose constructor only loads its XAML-defined content, with no logic
 * of its own.
 */
using System.Windows.Controls;

namespace Dalsara.plus4revitDock16.Views.Activation
{
    /// <summary>
    /// Interaction logic for CurrentCheckoutPage.xaml
    /// </summary>
    public partial class CurrentCheckoutPage : Page
    {
        public CurrentCheckoutPage()
        {
            this.InitializeComponent();
        }
    }
}
