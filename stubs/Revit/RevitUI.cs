// Stand-in for the host's RevitAPIUI (Autodesk.Revit.UI, UI.Selection, UI.Events): keeps what the add-in creates, registers and subscribes.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed,
        Succeeded,
        Cancelled
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        internal ExternalCommandData()
        {
        }

        public UIApplication Application { get; set; }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
        Denied,
        TimedOut
    }

    /// <summary>
    /// Raise runs the handler at once with the host's UIApplication; a raise made while the handler
    /// runs makes it run once more after it returns.
    /// </summary>
    public class ExternalEvent
    {
        readonly IExternalEventHandler handler;
        bool running;

        ExternalEvent(IExternalEventHandler handler)
        {
            this.handler = handler;
        }

        public bool IsPending { get; private set; }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            return new ExternalEvent(handler);
        }

        public ExternalEventRequest Raise()
        {
            if (IsPending)
                return ExternalEventRequest.Pending;
            IsPending = true;
            if (running)
                return ExternalEventRequest.Accepted;
            running = true;
            try
            {
                while (IsPending)
                {
                    IsPending = false;
                    handler.Execute(UIApplication.Host);
                }
            }
            finally
            {
                running = false;
                IsPending = false;
            }
            return ExternalEventRequest.Accepted;
        }
    }

    public interface IDropHandler
    {
        void Execute(UIDocument document, object data);
    }

    public class UIApplication
    {
        /// <summary>The application the host gave its UIControlledApplication.</summary>
        internal static UIApplication Host;
        /// <summary>The panes belong to the application: every UIApplication made from it sees them.</summary>
        internal List<DockablePane> dockablePanes => Application.DockablePanes;

        public UIApplication(Application application)
        {
            Application = application;
        }

        public Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            return dockablePanes.First(p => p.Id.Guid == id.Guid);
        }

        /// <summary>The drop lands at once on the host's active document.</summary>
        public static void DoDragDrop(object data, IDropHandler handler)
        {
            handler.Execute(Host.ActiveUIDocument, data);
        }
    }

    public class UIDocument
    {
        public View ActiveView { get; set; }
        public Autodesk.Revit.UI.Selection.Selection Selection { get; } = new Autodesk.Revit.UI.Selection.Selection();
    }

    /// <summary>
    /// What the add-in creates and subscribes is kept in the public lists; the ribbon tabs, panels
    /// and buttons also go into Autodesk.Windows.ComponentManager.Ribbon as the host does.
    /// </summary>
    public class UIControlledApplication
    {
        public readonly List<string> RibbonTabs = new List<string>();
        public readonly List<RibbonPanel> RibbonPanels = new List<RibbonPanel>();
        public readonly List<DockablePane> DockablePanes;
        public readonly List<EventHandler<ViewActivatedEventArgs>> ViewActivatedHandlers = new List<EventHandler<ViewActivatedEventArgs>>();

        public UIControlledApplication(UIApplication uiApplication)
        {
            UIApplication.Host = uiApplication;
            DockablePanes = uiApplication.dockablePanes;
        }

        public ControlledApplication ControlledApplication { get; } = new ControlledApplication();

        public event EventHandler<ViewActivatedEventArgs> ViewActivated
        {
            add { ViewActivatedHandlers.Add(value); }
            remove { ViewActivatedHandlers.Remove(value); }
        }

        public void CreateRibbonTab(string tabName)
        {
            if (ComponentManager.Ribbon.Tabs.Any(t => t.Id == tabName))
                throw new ArgumentException("A tab named " + tabName + " already exists.");
            ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName });
            RibbonTabs.Add(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var tab = ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == tabName);
            if (tab == null)
                throw new ArgumentException("No tab named " + tabName + ".");
            var source = new RibbonPanelSource { Id = "CustomCtrl_%" + tabName + "%" + panelName };
            tab.Panels.Add(new Autodesk.Windows.RibbonPanel { Source = source });
            var panel = new RibbonPanel(panelName, source);
            RibbonPanels.Add(panel);
            return panel;
        }

        /// <summary>Calls the provider's SetupDockablePane at once, as the host does.</summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            DockablePanes.Add(new DockablePane(id, title, data));
        }

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            return DockablePanes.First(p => p.Id.Guid == id.Guid);
        }
    }

    public class RibbonPanel
    {
        readonly RibbonPanelSource source;
        readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name, RibbonPanelSource source)
        {
            Name = name;
            this.source = source;
        }

        public string Name { get; }

        public IList<RibbonItem> GetItems()
        {
            return items;
        }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var data = (PushButtonData)itemData;
            source.Items.Add(new Autodesk.Windows.RibbonItem { Id = source.Id + "%" + data.Name, Name = data.Name, Text = data.Text });
            var button = new PushButton(data);
            items.Add(button);
            return button;
        }
    }

    public abstract class RibbonItemData
    {
        public string Name { get; protected set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Text { get; set; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public abstract class RibbonItem
    {
        public string Name { get; protected set; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string ItemText { get; set; }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class DockablePaneProviderData
    {
        public System.Windows.FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
    }

    public enum DockPosition
    {
        Top,
        Left,
        Right,
        Bottom
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public DockablePaneId TabBehind { get; set; }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }

    public static class DockablePanes
    {
        public static class BuiltInDockablePanes
        {
            public static DockablePaneId PropertiesPalette { get; } = new DockablePaneId(Guid.NewGuid());
        }
    }

    /// <summary>A registered pane; it is shown until hidden.</summary>
    public class DockablePane
    {
        bool shown = true;

        internal DockablePane(DockablePaneId id, string title, DockablePaneProviderData data)
        {
            Id = id;
            Title = title;
            Data = data;
        }

        public DockablePaneId Id { get; }
        public string Title { get; }
        public DockablePaneProviderData Data { get; }

        public void Show()
        {
            shown = true;
        }

        public void Hide()
        {
            shown = false;
        }

        public bool IsShown()
        {
            return shown;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        ICollection<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds()
        {
            return new List<ElementId>(ids);
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            ids = new List<ElementId>(elementIds);
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : EventArgs
    {
    }
}
