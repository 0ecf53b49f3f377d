using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Dalsara.plus4revitDock16.Models;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// Revit events the dock listens to.
    /// </summary>
    class EventsController
    {
        internal void RegisterEvents(UIControlledApplication application)
        {
            application.ViewActivated += OnViewActivated;
        }

        internal void UnRegisterEvents(UIControlledApplication application)
        {
            application.ViewActivated -= OnViewActivated;
        }

        /// <summary>
        /// Keeps the UI application the dock's commands and selection use; Revit passes it as the
        /// sender whenever a view becomes active.
        /// </summary>
        private void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
            UIApplicationModel.UIApplication = sender as UIApplication;
        }
    }
}
