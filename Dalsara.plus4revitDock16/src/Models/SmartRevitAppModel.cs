/*
 * Extends SmartRevitAppBase with the app's loaded assembly, its dock menu and its own toolbar
 * manager. It also has a flag for whether the Revit toolbar is created, and setting that flag
 * raises change notifications so that bound views refresh.
 */
using Ac.AppApi.Models.Menu;
using Tallenex.Dock.Api.Model.Apps;
using System.Reflection;

namespace Dalsara.plus4revitDock16.Models
{
    public class SmartRevitAppModel:SmartRevitAppBase
    {
        Assembly icAssembly;
        DocableMenu menu;
        Revit.AppRevitToolbarManager toolbarManager;
        private bool isCreateRevitToolbar = false;

        public SmartRevitAppModel() : base()
        {
        }

        public bool IsCreateRevitToolbar
        {
            get
            {
                return isCreateRevitToolbar;
            }

            set
            {
                isCreateRevitToolbar = value;
                OnPropertyChanged("IsCreateRevitToolbar");
                // For WPF binding, an empty property name means that all properties changed.
                OnPropertyChanged("");
            }
        }

        internal Assembly Assembly { get => icAssembly; set => icAssembly = value; }
        internal DocableMenu Menu { get => menu; set => menu = value; }
        internal Revit.AppRevitToolbarManager ToolbarManager { get => toolbarManager; set => toolbarManager = value; }
    }
}
