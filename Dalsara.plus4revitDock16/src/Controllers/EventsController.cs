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
        /// the sender. The dock's pane, reachable from now on, is shown or hidden by the user's
        /// "dock visible at start" option.
        /// </summary>
        private void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            UIApplication uiApplication = new UIApplication(sender as Application);
            UIApplicationModel.UIApplication = uiApplication;
            try
            {
                DockablePane pane = uiApplication.GetDockablePane(new DockablePaneId(ConstantsModel.SmartRevitDockGuid));
                if (SettingsModel.User.RunDockOnRevitStartup)
                {
                    pane.Show();
                }
                else
                {
                    pane.Hide();
                }
            }
            catch
            {
            }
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
