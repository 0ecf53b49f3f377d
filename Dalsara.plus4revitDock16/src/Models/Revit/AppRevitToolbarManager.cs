/*
 * Manages one app's Revit ribbon panel as a toggle: a shared command shows the panel if it is
 * hidden and hides it if it is visible. Ribbon work is done by an IRevitToolbar creator taken from
 * the app's assembly, either a type implementing the interface or a reflection fallback that calls
 * a static Create method. The visibility and creation steps are wrapped in actions queued on
 * CommandQueueController, not run inline. The panel and tab names returned at creation are kept on
 * the instance, so every later lookup through RevitRibbonUtils.Find depends on them.
 */
using Ac.AppApi.Models.RevitRibon;
using Tallenex.Dock.Api.Model.Apps;
using Autodesk.Windows;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dalsara.plus4revitDock16.Models.Revit
{
    public class AppRevitToolbarManager
    {
        /// <summary>
        /// Built lazily in the getter and shared by every instance; the setter can replace it.
        /// </summary>
        static ICommand _createRevitToolbar = null;
        private IRevitToolbar revitToolBarCreator;

        /// <summary>
        /// Filled by SetCreatedToolbarInfo from the names the creator returns; every ribbon lookup
        /// in this class searches by these two names.
        /// </summary>
        public string CreatedPanelName { get => createdPanelName; set => createdPanelName = value; }
        public string CreatedTabName { get => createdTabName; set => createdTabName = value; }
        public static ICommand CreateRevitToolbar
        {
            get
            {
                if (_createRevitToolbar == null)
                {
                    // The parameter is typed object here, so this binds to Create(object), which
                    // accepts only a SmartRevitAppModel.
                    _createRevitToolbar = new Views.WPF.RelayCommand(param => Create(param));
                }
                return _createRevitToolbar;
            }

            set
            {
                _createRevitToolbar = value;
            }
        }
        public IRevitToolbar RevitToolBarCreator { get => revitToolBarCreator; set => revitToolBarCreator = value; }

        private string createdPanelName = "";
        private string createdTabName = "";

        public AppRevitToolbarManager()
        {
        }

        public AppRevitToolbarManager(Assembly appAssembly)
        {
            RevitToolBarCreator = GetRevitToolbarCreatorFromAssembly(appAssembly);
        }

        /// <summary>
        /// First tries a type in the assembly that implements IRevitToolbar, created through its
        /// parameterless constructor. Any exception from the lookup or construction is swallowed so
        /// that the reflection fallback still runs. Returns null when neither works, and then
        /// CreateToolbar and HideToolbar return false.
        /// </summary>
        private static IRevitToolbar GetRevitToolbarCreatorFromAssembly(Assembly appAssembly)
        {
            IRevitToolbar revitToolbarCreator = null;
            try
            {
                var type = ReflectionUtils.GetInterfaceImplementation<IRevitToolbar>(appAssembly);
                if (type != null)
                {
                    revitToolbarCreator = (IRevitToolbar)Activator.CreateInstance(type);
                }
            }
            catch { }
            if (revitToolbarCreator == null)
            {
                RevitToolbarCreatorFromReflection reflectionCreator = new RevitToolbarCreatorFromReflection(appAssembly);
                // IsValid is true only when a "Create" method was found on a "CreateMenu" type.
                if (reflectionCreator.IsValid())
                {
                    revitToolbarCreator = reflectionCreator;
                }
            }
            return revitToolbarCreator;
        }

        /// <summary>
        /// Command entry point: a free app shows the client-info dialog first when
        /// ClientInfoSingleton reports errors; every other app toggles at once. Any other parameter
        /// type is ignored.
        /// </summary>
        public static void Create(object param)
        {
            try
            {
                SmartRevitAppModel app = param as SmartRevitAppModel;
                if (app != null)
                {
                    if (app.AppCommerceType == AppCommercialType.Free &&
                        Dalsara.plus4revitDock16.Models.ClientInfo.ClientInfoSingleton.HasErrors())
                    {
                        // The returned task is not awaited, so Create returns before the dialog
                        // closes and the toggle runs later in the continuation.
                        CreateForFreeToolWithInfoFill(app);
                    }
                    else
                    {
                        CreateOrHide(app);
                    }
                }
            }
            catch { }

        }

        public static async Task CreateForFreeToolWithInfoFill(SmartRevitAppModel app)
        {
            try
            {
                if (app!=null)
                {
                    bool closed = await ModalContentMessageBoxUtils.ShowFreeToolClientInfo();
                    // The toggle goes ahead only when the dialog reports true.
                    if (closed)
                    {
                        CreateOrHide(app);
                    }
                }
            }
            catch { }
        }

        public static void CreateOrHide(SmartRevitAppModel app)
        {
            try
            {
                if (app != null && app.ToolbarManager != null)
                {
                    if (app.ToolbarManager.IsRibonVisible())
                    {
                        app.ToolbarManager.HideToolbar(app);
                    }
                    else
                    {
                        // The argument is typed SmartRevitAppModel, so this resolves to the
                        // internal Create(SmartRevitAppModel) overload and does not show the
                        // client-info dialog again.
                        AppRevitToolbarManager.Create(app);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds only when the panel is not already visible, but applies the help URL override in
        /// both cases.
        /// </summary>
        internal static void Create(SmartRevitAppModel app)
        {
            if (app != null && app.ToolbarManager != null)
            {
                if (!app.ToolbarManager.IsRibonVisible())
                {
                    try
                    {
                        app.ToolbarManager.CreateToolbar(app);
                    }
                    catch { }
                }
                OverrideHelpUrl(app);
            }
        }

        internal static void OverrideHelpUrl(SmartRevitAppModel app)
        {
            try
            {
                // The key is the app GUID followed by "HelpUrl"; for GUID "abc" the key is
                // "abcHelpUrl", which can be read back from the same AppDomain.
                AppDomain.CurrentDomain.SetData(app.AppGUID + "HelpUrl", app.HelpUrl);
            }
            catch { }
        }

        /// <summary>
        /// Returns false when the tab or the panel is not found or the lookup throws; otherwise it
        /// returns the panel's IsVisible.
        /// </summary>
        private bool IsRibonVisible()
        {
            bool result = false;
            try
            {
                RibbonTab rt;
                RibbonPanel rp;
                RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out rt, out rp);
                if (rt != null && rp != null)
                {
                    result = rp.IsVisible;
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Hides the panel at once, and the tab too when no panel on it is left visible. The
        /// creator's own HideToolbar and the state bookkeeping are queued. Returns true once the
        /// action is queued, not once it has run.
        /// </summary>
        bool HideToolbar(SmartRevitAppModel app)
        {
            try
            {
                if (revitToolBarCreator != null)
                {
                    RibbonTab tab;
                    RibbonPanel rp;
                    RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out tab, out rp);
                    if (tab != null && rp != null)
                    {
                        rp.IsVisible = false;
                        // For example, a tab with three panels where this was the last visible one
                        // gives a count of 0, so the tab is hidden too.
                        if (tab.Panels.Count(x => x.IsVisible) == 0)
                        {
                            tab.IsVisible = false;
                        }
                    }
                    var hideToolbar = new Action(() =>
                    {
                        revitToolBarCreator.HideToolbar(UIApplicationModel.ControlledApplication);
                        if (app!=null)
                        {
                            app.IsCreateRevitToolbar = false;
                            RegisterAppToRegistryController.SetAppToolbarCreated(app);
                        }
                    });
                    CommandQueueController.EnqueueTask(hideToolbar);
                    return true;
                }
            }
            catch { }
            return false;
        }

        public void SetFloating(SmartRevitAppModel app)
        {
            try
            {
                var createFloating = new Action(() =>
                {
                    // The argument is typed SmartRevitAppModel, so this calls the static
                    // Create(SmartRevitAppModel) overload, which builds only when the panel is not
                    // visible.
                    Create(app);
                    RibbonTab rt;
                    RibbonPanel rp;
                    RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out rt, out rp);
                });
                CommandQueueController.EnqueueTask(createFloating);
            }
            catch { }
        }

        /// <summary>
        /// Returns true once the action is queued and false when there is no creator or setup
        /// throws. Inside the action, a panel that already exists is shown and activated again
        /// rather than rebuilt, so repeated toggles do not add duplicate panels.
        /// </summary>
        internal bool CreateToolbar(SmartRevitAppModel app)
        {
            try
            {
                if (revitToolBarCreator != null)
                {
                    // The language is set before the action is queued, not inside it.
                    ApplicationControllers.SetAcMuiLanguage();
                    var createToolbar = new Action(() =>
                    {
                        RibbonTab tab;
                        RibbonPanel rp;
                        RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out tab, out rp);
                        if (rp!=null)
                        {
                            tab.IsVisible = true;
                            rp.IsVisible = true;
                            ComponentManager.Ribbon.ActiveTab = tab;
                        }
                        else
                        {
                            // Runs only when no panel matches the stored names, as on the first
                            // creation. A null or empty result leaves the names unchanged and
                            // skips registration and activation.
                            var panelAndTabNames = revitToolBarCreator.CreateToolbar(UIApplicationModel.ControlledApplication);
                            if (!CollectionUtils.IsNullOrEmptyIList(panelAndTabNames))
                            {
                                SetCreatedToolbarInfo(panelAndTabNames);
                                RegisterAppToRegistryController.SetAppToolbarCreated(app);
                                // This second lookup uses the names just stored, so it finds the
                                // newly built panel.
                                RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out tab, out rp);
                                if (tab != null)
                                {
                                    ComponentManager.Ribbon.ActiveTab = tab;
                                    HideAboutItem(rp);
                                }
                            }
                        }
                        // Runs in both branches, so the flag and the registry entry are set even
                        // when an existing panel was only shown again.
                        if (app != null)
                        {
                            app.IsCreateRevitToolbar = true;
                            RegisterAppToRegistryController.SetAppToolbarCreated(app);
                        }
                    });
                    CommandQueueController.EnqueueTask(createToolbar);
                    return true;
                }
            }
            catch { }

            return false;
        }

        private void HideAboutItem(RibbonPanel rp)
        {
            try
            {
                if (rp != null)
                {
                    var panelSource = rp.Source;
                    if (panelSource != null)
                    {
                        Hide(panelSource.Items);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// An item is hidden when its Name or Text matches an entry exactly, or when its Id ends
        /// with an entry, ignoring case.
        /// </summary>
        static List<string> CommandstoHide = new List<string>() {"commandAbout",
            "cAbout","About",
            "commandUpdate",
            "cUpdate",
            "Update Now!" };

        /// <summary>
        /// Walks the items recursively, but only into list buttons and row panels; other nested
        /// containers are not searched.
        /// </summary>
        private static void Hide(RibbonItemCollection items)
        {
            foreach (RibbonItem ri in items)
            {
                if (CommandstoHide.Contains(ri.Name) || CommandstoHide.Contains(ri.Text))
                {
                    ri.IsVisible = false;
                }
                // The Id check runs only on items that are still visible. For example, the Id
                // "MyApp.CommandAbout" lowercases to a string ending in "commandabout", so that
                // item is hidden.
                if (ri.IsVisible && !String.IsNullOrWhiteSpace(ri.Id))
                {
                    if (CommandstoHide.Any(x => ri.Id.ToLower().EndsWith(x.ToLower())))
                    {
                        ri.IsVisible = false;
                    }
                }
                var ribonListButton = ri as RibbonListButton;
                if (ribonListButton != null)
                {
                    Hide(ribonListButton.Items);
                }
                else
                {
                    var ribonRowPanel = ri as RibbonRowPanel;
                    if (ribonRowPanel != null)
                    {
                        Hide(ribonRowPanel.Items);
                    }
                }
            }
        }

        /// <summary>
        /// Expected order: [panel, tab, fallback tab]; e.g. ["P", "", "T"] gives panel "P" and tab
        /// "T". Fewer than two entries leave the names unchanged.
        /// </summary>
        private void SetCreatedToolbarInfo(List<String> panelAndTabNames)
        {
            try
            {
                if (panelAndTabNames != null && panelAndTabNames.Count > 1)
                {
                    CreatedPanelName = panelAndTabNames[0];
                    CreatedTabName = panelAndTabNames[1];
                    if (string.IsNullOrWhiteSpace(CreatedTabName))
                    {
                        CreatedTabName = panelAndTabNames[2];
                    }
                }
            }
            catch { }
        }

    }
}
