using System.Windows.Forms;

namespace Ac.Gui.Forms
{
    /// <summary>
    /// A plain window; Start makes one and does not show it.
    /// </summary>
    public class ModalDialogPopup : Form
    {
    }
}
