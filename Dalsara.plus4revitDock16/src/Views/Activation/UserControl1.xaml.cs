/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content, with no
 * behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

using Ac.Mui;


using Sp.Agent;

namespace Dalsara.plus4revitDock16.Views.Activation
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        public UserControl1()
        {
            InitializeComponent();
        }
    }
}
