using System.Windows;
using Dalsara.plus4revitDock16.Utils;

namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>
    /// About box: product name, version, copyright and description of this assembly.
    /// </summary>
    public partial class FormAboutBox : Window
    {
        public FormAboutBox()
        {
            InitializeComponent();
            Title = "About " + AssemblyAttributeUtils.AssemblyTitle;
            textBlockProduct.Text = AssemblyAttributeUtils.AssemblyProduct;
            textBlockVersion.Text = "Version " + AssemblyAttributeUtils.AssemblyVersion;
            textBlockCopyright.Text = AssemblyAttributeUtils.AssemblyCopyright;
            textBlockDescription.Text = AssemblyAttributeUtils.AssemblyDescription;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
