using System.Windows.Controls;

namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>
    /// Header of an app's menu: its name with help and about buttons.
    /// </summary>
    public partial class MenuHeader : UserControl
    {
        public MenuHeader()
        {
            InitializeComponent();
        }
    }
}
