using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16.Controllers;

namespace Dalsara.plus4revitDock16.ExternalEvents
{
    /// <summary>
    /// Catches every exception from the queued command so none of them reaches Revit.
    /// </summary>
    class RevitExternalEventHandler : IExternalEventHandler
    {
        public string GetName()
        {
            return "APIExternalEventHandler";
        }

        /// <summary>
        /// Executes the pending queued command (any exception aborts the call)
        /// </summary>
        public void Execute(UIApplication uiApp)
        {
            try
            {
                CommandQueueController.ExecutePendingCommand();
            }
            catch
            { }
        }
    }
}
