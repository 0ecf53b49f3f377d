/*
 * Code-behind for the user control holding the licensesGrid data grid; the license dialog also
 * creates it for PDF export.
 */
using System.Windows.Controls;

namespace Dalsara.plus4revitDock16.Views.Activation
{
    /// <summary>
    /// Interaction logic for LicenseListGrid.xaml
    /// </summary>
    public partial class LicenseListGrid : UserControl
    {
        public LicenseListGrid()
        {
            this.InitializeComponent();
        }
    }
}
