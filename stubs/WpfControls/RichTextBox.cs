// Stand-in for the WPF Toolkit's Microsoft.Windows.Controls.RichTextBox; the callers only create one.
namespace Microsoft.Windows.Controls
{
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
    }
}
