// Stand-in for the host's ribbon library (AdWindows, namespace Autodesk.Windows): plain classes, not WPF controls.
using System.Collections.Generic;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public RibbonTab ActiveTab { get; set; }
        public bool IsFocused { get; private set; }

        public bool Focus()
        {
            IsFocused = true;
            return true;
        }
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public bool IsVisible { get; set; } = true;
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public bool IsVisible { get; set; } = true;
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonItemCollection : List<RibbonItem>
    {
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class RibbonListButton : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }
}
