using System.Windows;

using Tallenex.Dock.AppRemover.Utils;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Views;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// Class to show OptionsForm dialog
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    [Regeneration(RegenerationOption.Manual)]
    public class OptionsFormVisibilityController : IExternalCommand
    {
        /// <summary>
        /// Execution method when the user presses the options button in the UI
        /// </summary>
        /// <param name="commandData">Input revit interface</param>
        /// <param name="message">Error message to be returned to UI</param>
        /// <param name="elements">If cancelled or something wrong, delete all elements are in the set</param>
        /// <returns>The status states if the concurring started ok, failed or Cancelled by the user</returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The dialog is modal, so Execute returns only after the user closes it; nothing is
            // changed in the model, which fits the read-only transaction mode.
            OptionsForm dlg = new OptionsForm();
            dlg.ShowDialog();

            // Succeeded is returned whatever the user did in the dialog, so Revit never rolls back
            // or reports an error for this command.
            return Result.Succeeded;
        }
    }
}
