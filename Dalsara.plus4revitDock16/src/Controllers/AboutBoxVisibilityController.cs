/*
 * Revit external command that opens the about box without waiting for it to close and returns
 * Succeeded at once; it declares a read-only transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16.Views;

namespace Dalsara.plus4revitDock16.Controllers
{
    [Transaction(TransactionMode.ReadOnly)]
    [Regeneration(RegenerationOption.Manual)]
    public class AboutBoxVisibilityController : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            FormAboutBox myForm = new FormAboutBox();
            myForm.Show();

            return (Result.Succeeded);
        }
    }
}
