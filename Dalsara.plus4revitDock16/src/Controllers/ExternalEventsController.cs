using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16.ExternalEvents;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// The dock's one external event. Revit allows creating it only in an API context, so it is
    /// created on first access during startup.
    /// </summary>
    static class ExternalEventsController
    {
        internal static ExternalEvent ExEvent = ExternalEvent.Create(new RevitExternalEventHandler());

        internal static void RaiseSimplyEvent()
        {
            ExEvent.Raise();
        }

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Brings Revit's main window to the front after the dock has raised a command.
        /// </summary>
        internal static void GiveFocusToRevitWindow()
        {
            SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);
        }
    }
}
