using System;
using System.Windows.Forms;
using Ac.Mui;

namespace Ac.Gui.Forms
{
    public static class ExceptionHandler
    {
        /// <summary>
        /// Tells the user of an error in a message box.
        /// </summary>
        public static void Show(Exception ex)
        {
            MessageBox.Show(ex.Message, Localization.GetString("labelTOOLS4BIMDock"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
