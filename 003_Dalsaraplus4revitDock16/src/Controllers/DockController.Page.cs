using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16.Views;

namespace Dalsara.plus4revitDock16.Controllers
{
    static partial class DockController
    {
        internal static SmartRevitDock SmartRevitDock;

        static partial void RegisterDockPage(UIControlledApplication application, DockablePaneId id, string title)
        {
            SmartRevitDock = new SmartRevitDock();
            application.RegisterDockablePane(id, title, SmartRevitDock);
        }
    }
}
