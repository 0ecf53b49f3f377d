using System.Collections.Generic;

namespace Ac.AppApi.Models.Menu
{
    /// <summary>
    /// An app's menu in the dock: groups of commands, each shown as one expandable section.
    /// </summary>
    public class DocableMenu
    {
        public List<DocableMenuGroup> MenuGroups { get; } = new List<DocableMenuGroup>();
    }

    public class DocableMenuGroup
    {
        public DocableMenuGroupDefinition Definition { get; } = new DocableMenuGroupDefinition();
        public List<DockableMenuItem> MenuItems { get; } = new List<DockableMenuItem>();
    }

    public class DocableMenuGroupDefinition
    {
        /// <summary>
        /// Section header.
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// One command: the class the dock creates (an IExternalCommand or ISmartRevitAppWithResult)
    /// and the assembly it is loaded from.
    /// </summary>
    public class DockableMenuItem
    {
        public string AssemblyPath { get; set; }
        public string ClassName { get; set; }
        public string Text { get; set; }
    }
}
