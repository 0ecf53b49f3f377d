/*
 * Loads the external application that a .addin manifest names, runs it through one host session
 * and prints what it registered. Main resolves the add-in through Load, wraps a new Application in
 * the UI objects and calls OnStartup. It then lists ribbon tabs, panel buttons and dockable panes,
 * raises the startup events, and calls OnShutdown. The UIControlledApplication carries the ribbon,
 * the panes and both handler lists, and subscriptions are printed before and after shutdown to
 * show which handlers remain.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Host
{
    /// <summary>
    /// The host's part, played with the host stand-in: reads the .addin given as argument, loads the
    /// assembly it names, starts the named application, raises the host's events, shuts it down and
    /// prints what the add-in created and subscribed.
    /// </summary>
    public static class Program
    {
        static void Main(string[] args)
        {
            // The manifest path must be the first argument; with no arguments this throws
            // IndexOutOfRangeException.
            IExternalApplication application = Load(args[0]);
            UIApplication uiApplication = new UIApplication(new Application());
            UIControlledApplication uiControlledApplication = new UIControlledApplication(uiApplication);

            // The listing below runs whatever Result OnStartup returns.
            Console.WriteLine("OnStartup: " + application.OnStartup(uiControlledApplication));
            foreach (string tab in uiControlledApplication.RibbonTabs)
                Console.WriteLine("ribbon tab: " + tab);
            foreach (RibbonPanel panel in uiControlledApplication.RibbonPanels)
                foreach (PushButton button in panel.GetItems())
                    Console.WriteLine("ribbon panel " + panel.Name + ": button " + button.Name + " \"" + button.ItemText + "\" -> " + button.ClassName);
            foreach (DockablePane pane in uiControlledApplication.DockablePanes)
                Console.WriteLine("dockable pane: " + pane.Title);
            PrintSubscriptions(uiControlledApplication);

            RaiseStartupEvents(uiControlledApplication, uiApplication);
            Console.WriteLine("raised ApplicationInitialized and ViewActivated");

            Console.WriteLine("OnShutdown: " + application.OnShutdown(uiControlledApplication));
            PrintSubscriptions(uiControlledApplication);
        }

        /// <summary>
        /// The application class the .addin names, from the assembly it names (beside the .addin).
        /// </summary>
        public static IExternalApplication Load(string addinPath)
        {
            XmlDocument addin = new XmlDocument();
            addin.Load(addinPath);
            // Only the first AddIn whose Type is Application is used; with none, entry is null and
            // the next line throws NullReferenceException.
            XmlElement entry = (XmlElement)addin.SelectSingleNode("/RevitAddIns/AddIn[@Type='Application']");
            // The Assembly text is resolved against the manifest's own folder: for /addins/x.addin
            // and bin/x.dll the load is /addins/bin/x.dll.
            Assembly assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(addinPath)), entry["Assembly"].InnerText));
            // The class needs a public parameterless constructor, and an unknown FullClassName
            // makes GetType return null, so CreateInstance throws.
            return (IExternalApplication)Activator.CreateInstance(assembly.GetType(entry["FullClassName"].InnerText));
        }

        /// <summary>
        /// What the host raises once it is up, then when a document's view becomes active.
        /// </summary>
        public static void RaiseStartupEvents(UIControlledApplication application, UIApplication uiApplication)
        {
            // Handlers run over a ToList copy, so one that subscribes or unsubscribes while
            // running does not disturb the loop.
            foreach (var handler in application.ControlledApplication.ApplicationInitializedHandlers.ToList())
                handler(uiApplication.Application, new ApplicationInitializedEventArgs());
            // The active document and view are set first, so ViewActivated handlers find them.
            uiApplication.ActiveUIDocument = new UIDocument { ActiveView = new View() };
            foreach (var handler in application.ViewActivatedHandlers.ToList())
                handler(uiApplication, new ViewActivatedEventArgs());
        }

        static void PrintSubscriptions(UIControlledApplication application)
        {
            foreach (var handler in application.ControlledApplication.ApplicationInitializedHandlers)
                Console.WriteLine("subscribed ApplicationInitialized: " + handler.Method.DeclaringType.FullName + "." + handler.Method.Name);
            foreach (var handler in application.ViewActivatedHandlers)
                Console.WriteLine("subscribed ViewActivated: " + handler.Method.DeclaringType.FullName + "." + handler.Method.Name);
            // The total covers both lists: one ApplicationInitialized handler and two
            // ViewActivated handlers print 3.
            Console.WriteLine((application.ControlledApplication.ApplicationInitializedHandlers.Count + application.ViewActivatedHandlers.Count) + " event subscriptions");
        }
    }
}
