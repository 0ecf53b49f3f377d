/*
 * Adds a custom tab with one panel to Revit's ribbon, and defines a command that stores the
 * application it ran in.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SampleAddin
{
    public static class CreateMenu
    {
        public static void Create(UIControlledApplication application)
        {
            application.CreateRibbonTab("Sample Tab");
            // The panel goes into the tab created above, so the tab name must match.
            application.CreateRibbonPanel("Sample Tab", "Sample Panel");
        }
    }

    public class HelloCommand : IExternalCommand
    {
        /// <summary>
        /// Null until Execute runs. Each run overwrites it, and all instances share it.
        /// </summary>
        public static UIApplication RanWith;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            RanWith = commandData.Application;
            return Result.Succeeded;
        }
    }
}
