using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using Dalsara.plus4revitDock16.Models;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// The dock page as Revit's dockable pane, and the Revit selection it keeps.
    /// </summary>
    static partial class DockController
    {
        internal static void RegisterDockableWindow(UIControlledApplication application)
        {
            RegisterDockPage(application, new DockablePaneId(ConstantsModel.SmartRevitDockGuid), Localization.GetString("labelTOOLS4BIMDock"));
        }

        /// <summary>
        /// Creates the SmartRevitDock page and registers it as the pane's provider; in
        /// DockController.Page.cs, which compiles with the page.
        /// </summary>
        static partial void RegisterDockPage(UIControlledApplication application, DockablePaneId id, string title);

        /// <summary>
        /// Selects the given elements in the active document; a null set leaves the selection.
        /// </summary>
        internal static void SetSelection(ICollection<ElementId> ids)
        {
            if (ids != null)
            {
                UIApplicationModel.UIApplication.ActiveUIDocument.Selection.SetElementIds(ids);
            }
        }
    }
}
