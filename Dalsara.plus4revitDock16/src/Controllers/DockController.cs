using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Views;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// The dock page as Revit's dockable pane, and the Revit selection it keeps.
    /// </summary>
    static class DockController
    {
        internal static SmartRevitDock SmartRevitDock;

        /// <summary>
        /// Creates the SmartRevitDock page and registers it as the pane's provider.
        /// </summary>
        internal static void RegisterDockableWindow(UIControlledApplication application)
        {
            SmartRevitDock = new SmartRevitDock();
            application.RegisterDockablePane(new DockablePaneId(ConstantsModel.SmartRevitDockGuid), Localization.GetString("labelTOOLS4BIMDock"), SmartRevitDock);
        }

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
