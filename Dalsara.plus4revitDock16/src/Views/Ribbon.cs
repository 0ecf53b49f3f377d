using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using Dalsara.plus4revitDock16.Models;

namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>
    /// The dock's own ribbon tab and panel: show/hide the dock, Options and About.
    /// </summary>
    public class Ribbon
    {
        public enum ToggleStatus
        {
            /// <summary>
            /// A click shows the dock.
            /// </summary>
            On,
            /// <summary>
            /// A click hides the dock.
            /// </summary>
            Off
        }

        public void CreateRibbon(UIControlledApplication application)
        {
            string assemblyPath = Assembly.GetExecutingAssembly().Location;
            string tabName = Localization.GetString("ribbonTabTools4Bim", "TOOLS 4 BIM");
            application.CreateRibbonTab(tabName);
            RibbonPanel panel = application.CreateRibbonPanel(tabName, Localization.GetString("ribbonPanelTools4Bim", "Dock"));

            ShowHideDock.Button = (PushButton)panel.AddItem(new PushButtonData("ShowHideDock", ShowHideDock.Text(ShowHideDock.ToggleStatus), assemblyPath, typeof(ShowHideDock).FullName));
            panel.AddItem(new PushButtonData("Options", Localization.GetString("buttonOptions", "Options"), assemblyPath, "Dalsara.plus4revitDock16.Controllers.OptionsFormVisibilityController"));
            panel.AddItem(new PushButtonData("About", Localization.GetString("buttonAbout", "About"), assemblyPath, "Dalsara.plus4revitDock16.Controllers.AboutBoxVisibilityController"));
        }

        /// <summary>
        /// The ribbon button that shows or hides the dock pane; its text names what a click does.
        /// </summary>
        [Transaction(TransactionMode.ReadOnly)]
        [Regeneration(RegenerationOption.Manual)]
        public class ShowHideDock : IExternalCommand
        {
            internal static PushButton Button;
            private static ToggleStatus toggleStatus = ToggleStatus.On;

            public static ToggleStatus ToggleStatus
            {
                get { return toggleStatus; }
                set
                {
                    toggleStatus = value;
                    if (Button != null)
                    {
                        Button.ItemText = Text(value);
                    }
                }
            }

            internal static string Text(ToggleStatus status)
            {
                return status == ToggleStatus.On ?
                    Localization.GetString("buttonShowDock", "Show Dock") :
                    Localization.GetString("buttonHideDock", "Hide Dock");
            }

            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                DockablePane pane = commandData.Application.GetDockablePane(new DockablePaneId(ConstantsModel.SmartRevitDockGuid));
                if (ToggleStatus == ToggleStatus.On)
                {
                    pane.Show();
                    ToggleStatus = ToggleStatus.Off;
                }
                else
                {
                    pane.Hide();
                    ToggleStatus = ToggleStatus.On;
                }
                return Result.Succeeded;
            }
        }
    }
}
