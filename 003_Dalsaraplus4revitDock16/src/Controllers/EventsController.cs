using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Dalsara.plus4revitDock16.Models;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// Revit events the dock listens to: they keep the UI application the dock's commands and
    /// selection use (UIApplicationModel.UIApplication).
    /// </summary>
    class EventsController
    {
        internal void RegisterEvents(UIControlledApplication application)
        {
            application.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;
            application.ViewActivated += OnViewActivated;
        }

        internal void UnRegisterEvents(UIControlledApplication application)
        {
            application.ControlledApplication.ApplicationInitialized -= OnApplicationInitialized;
            application.ViewActivated -= OnViewActivated;
        }

        /// <summary>
        /// The first UI application, before any document is open; Revit passes its application as
        /// the sender.
        /// </summary>
        private void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            UIApplicationModel.UIApplication = new UIApplication(sender as Application);
        }

        /// <summary>
        /// A UI application with an active document and view; Revit passes it as the sender.
        /// </summary>
        private void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
            UIApplicationModel.UIApplication = sender as UIApplication;
        }
    }
}
