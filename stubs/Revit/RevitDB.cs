// Stand-in for the host's RevitAPI (Autodesk.Revit.DB, DB.Events, Attributes, ApplicationServices): only the members the add-in uses.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }
    }

    public class ElementSet
    {
    }

    public class View
    {
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs
    {
    }

    public class DocumentOpenedEventArgs : EventArgs
    {
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Automatic,
        Manual,
        ReadOnly
    }

    public enum RegenerationOption
    {
        Automatic,
        Manual
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option)
        {
            Option = option;
        }

        public RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        internal readonly List<Autodesk.Revit.UI.DockablePane> DockablePanes = new List<Autodesk.Revit.UI.DockablePane>();
    }

    /// <summary>
    /// Keeps every handler subscribed to its events, so the host (or a test) can see and raise them.
    /// </summary>
    public class ControlledApplication
    {
        public readonly List<EventHandler<ApplicationInitializedEventArgs>> ApplicationInitializedHandlers = new List<EventHandler<ApplicationInitializedEventArgs>>();
        public readonly List<EventHandler<DocumentOpenedEventArgs>> DocumentOpenedHandlers = new List<EventHandler<DocumentOpenedEventArgs>>();

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized
        {
            add { ApplicationInitializedHandlers.Add(value); }
            remove { ApplicationInitializedHandlers.Remove(value); }
        }

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened
        {
            add { DocumentOpenedHandlers.Add(value); }
            remove { DocumentOpenedHandlers.Remove(value); }
        }
    }
}
