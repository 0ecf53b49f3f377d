/*
 * Records installed dock apps in the Windows registry and reads them back into app models.
 * Registration builds a chain of keys under the hive chosen in the user settings: Software, then
 * Owner, then LauncherName, then Apps, then the current Revit version, then the app GUID. It
 * writes the app's values there as strings, then notes the touched key names in the app's install
 * info. GetInstalledApps walks the key named by PathToKeys and turns each subkey whose assembly
 * file exists into a model. LoadInstalledAppsModel then loads those assemblies, their menus and
 * toolbars into InstalledAppsModel.LoadedApps. The static helpers read or rewrite single values on
 * one app's key, which they look up by the app's RevitVersion and GUID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ac.AppApi.Models.Menu;
using Tallenex.Dock.Api.Interfaces;
using Tallenex.Dock.Api.Model.Apps;
using Tallenex.Dock.AppRemover.Model;
using Tallenex.Dock.AppRemover.Model.Install;
using Tallenex.Dock.AppRemover.Utils;
using Ac.Mui;
using Dalsara.plus4revitDock16.Controllers.RegisterApp;
using Dalsara.plus4revitDock16.Controllers.UninstallApp;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.Revit;
using Dalsara.plus4revitDock16.Utils;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// class used to register installed apps into Registry
    /// </summary>
    public class RegisterAppToRegistryController : IRegisterApp, IInstaledAppsReader
    {
        /// <summary>
        /// Installer session, used for logging
        /// </summary>
        public Session session { get; set; }

        public RegisterAppToRegistryController()
        {

        }

        #region Implementation of IRegisterApp

        /// <summary>
        /// Registry and install-info failures reach the caller, which reports them and does not
        /// take the app as registered; if the registry write throws, the install info is never
        /// updated.
        /// </summary>
        public void RegisterApp(SmartRevitAppBase app)
        {
            try
            {
                CreateUpdateAppRegistryValues(app);
                UpdateAppInstallInfo(app);
            }
            catch
            {
                // A bare throw rethrows the original exception with its stack trace, so this
                // handler changes nothing about what the caller sees.
                throw;
            }
        }

        /// <summary>
        /// Merges this app's registry footprint into the install info stored at its config
        /// location, starting a fresh InstallInfo when none loads. The root key names are added in
        /// the same nesting order that CreateUpdateAppRegistryValues opens them, and the GUID is
        /// listed separately as an added key.
        /// </summary>
        private void UpdateAppInstallInfo(SmartRevitAppBase app)
        {
            string path = "";
            // Load also hands back, through path, the file to save to, and that path is used by
            // Save below even when Load returned null.
            InstallInfo info = InstallInfo.Load(app.AppConfigLocation, true, out path);
            if (info == null)
            {
                info = new InstallInfo();
            }
            info.UsedRootRegistryKeys.Add(RegistyConstants.Software);
            info.UsedRootRegistryKeys.Add(RegistyConstants.Owner);
            info.UsedRootRegistryKeys.Add(RegistyConstants.LauncherName);
            info.UsedRootRegistryKeys.Add(RegistyConstants.Apps);
            info.UsedRootRegistryKeys.Add(ApplicationControllers.CurrentRevitVersion);
            info.AddedRegistryKeys.Add(app.AppGUID.ToString());

            info.Save(path);
        }

        private void CreateUpdateAppRegistryValues(SmartRevitAppBase app)
        {
            // Shared by every key lookup below; this method never checks its content afterwards.
            string errorMessage = "";
            using RegistryKey userBaseKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.User.GetRegistryHive());
            try
            {
                // Logging has its own empty catch so that a failing installer log cannot stop
                // registration; with no session nothing is logged.
                if (this.session != null)
                {
                    this.session.Log(string.Format("TOOlS4BIM DOCK : Registering app {0} in {1}", app.AppName, userBaseKey.Name));
                }
            }
            catch
            {
            }

            using RegistryKey rootSoftwareKey = RegistryUtils.RetrieveCreateRegisterKey(userBaseKey, RegistyConstants.Software, true, ref errorMessage);
            using RegistryKey rootOwnerKey = RegistryUtils.RetrieveCreateRegisterKey(rootSoftwareKey, RegistyConstants.Owner, true, ref errorMessage);
            using RegistryKey appLauncherKey = RegistryUtils.RetrieveCreateRegisterKey(rootOwnerKey, RegistyConstants.LauncherName, true, ref errorMessage);
            using RegistryKey appsKey = RegistryUtils.RetrieveCreateRegisterKey(appLauncherKey, RegistyConstants.Apps, true, ref errorMessage);
            // Keys are grouped per Revit version, so the same GUID can be registered separately
            // for each version; this dock registers and lists (PathToKeys) under its own.
            using RegistryKey yearKey = RegistryUtils.RetrieveCreateRegisterKey(appsKey, ApplicationControllers.CurrentRevitVersion, true, ref errorMessage);
            using RegistryKey appKey = RegistryUtils.RetrieveCreateRegisterKey(yearKey, app.AppGUID.ToString(), true, ref errorMessage);

            // Every value is stored as a string: booleans become "True" or "False" and enums their
            // member names. GetInstalledApps turns these back with bool.TryParse, Enum.TryParse or
            // Enum.Parse. AppConfiguration holds app.AppLocation, and the reader treats it as the
            // folder that contains AssemblyName.
            RegistryUtils.CreateUpdateValueKey(appKey, "AppName", app.AppName);
            RegistryUtils.CreateUpdateValueKey(appKey, "Version", app.Version.ToString());
            RegistryUtils.CreateUpdateValueKey(appKey, "Status", app.Status.ToString());
            RegistryUtils.CreateUpdateValueKey(appKey, "AppCommerceType", app.AppCommerceType.ToString());
            RegistryUtils.CreateUpdateValueKey(appKey, "AppConfiguration", app.AppLocation);
            RegistryUtils.CreateUpdateValueKey(appKey, "AssemblyName", app.AssemblyName);
            RegistryUtils.CreateUpdateValueKey(appKey, "IsVisibleInAppWindow", app.IsVisibleInAppWindow.ToString());
            // "RevitToolbarIsVisible" is read back as IsCreateRevitToolbar; an app read from the
            // registry keeps it, a new one starts from IsVisibleInRevitRibbon.
            RegistryUtils.CreateUpdateValueKey(appKey, "RevitToolbarIsVisible", ((app as SmartRevitAppModel)?.IsCreateRevitToolbar ?? app.IsVisibleInRevitRibbon).ToString());
            // HelpUrl and Description are written only when non-blank, so registering with a blank
            // value leaves any value already stored under that name untouched.
            if (!string.IsNullOrWhiteSpace(app.HelpUrl))
            {
                RegistryUtils.CreateUpdateValueKey(appKey, "EHelpUrl", app.HelpUrl);
            }
            if (!string.IsNullOrWhiteSpace(app.Description))
            {
                RegistryUtils.CreateUpdateValueKey(appKey, "Description", app.Description);
            }
            RegistryUtils.CreateUpdateValueKey(appKey, "ToolGroup", app.ToolGroup.ToString());
        }

        /// <summary>
        /// Rewrites only IsVisibleInAppWindow on the app's key. Any exception is swallowed, so the
        /// caller gets no sign when the stored value did not change.
        /// </summary>
        public static void SetAppVisibility(SmartRevitAppBase app)
        {
            try
            {
                RegistryKey appKey = GetAppRegistryKey(app);
                RegistryUtils.CreateUpdateValueKey(appKey, "IsVisibleInAppWindow", app.IsVisibleInAppWindow.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Persists the toolbar flag and, when a toolbar manager exists, the panel and tab names it
        /// created, so that GetAppToolbarCreated can restore them on a later load; errors are
        /// swallowed.
        /// </summary>
        public static void SetAppToolbarCreated(SmartRevitAppModel app)
        {
            try
            {
                RegistryKey appKey = GetAppRegistryKey(app);
                RegistryUtils.CreateUpdateValueKey(appKey, "RevitToolbarIsVisible", app.IsCreateRevitToolbar.ToString());
                if (app.ToolbarManager != null)
                {
                    RegistryUtils.CreateUpdateValueKey(appKey, "RevitToolbarPanelName", app.ToolbarManager.CreatedPanelName);
                    RegistryUtils.CreateUpdateValueKey(appKey, "RevitToolbarTabName", app.ToolbarManager.CreatedTabName);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reverse of SetAppToolbarCreated. The flag changes only when the stored text parses as a
        /// bool, so a missing or malformed value keeps the model's current flag. The panel and tab
        /// names are assigned whatever the lookup returns.
        /// </summary>
        public static void GetAppToolbarCreated(SmartRevitAppModel app)
        {
            try
            {
                RegistryKey appKey = GetAppRegistryKey(app);
                bool isCreateRevitToolbar = false;
                if (bool.TryParse(RegistryUtils.RetrieveRegisterValue(appKey, "RevitToolbarIsVisible"), out isCreateRevitToolbar))
                {
                    app.IsCreateRevitToolbar = isCreateRevitToolbar;
                }
                if (app.ToolbarManager != null)
                {
                    app.ToolbarManager.CreatedPanelName = RegistryUtils.RetrieveRegisterValue(appKey, "RevitToolbarPanelName");
                    app.ToolbarManager.CreatedTabName = RegistryUtils.RetrieveRegisterValue(appKey, "RevitToolbarTabName");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens under the hive from the user settings, as registration does.
        /// </summary>
        private static RegistryKey GetAppRegistryKey(SmartRevitAppBase app)
        {
            // The version passed here is app.RevitVersion, whereas registration builds its path
            // from ApplicationControllers.CurrentRevitVersion.
            return RegistryUtils.GetAppRegistryKey(SettingsModel.User.GetRegistryHive(), app.RevitVersion, app.AppGUID.ToString(), true);
        }
        #endregion
        #region Static methods

        /// <summary>
        /// Check the user can create the apps registry entry
        /// </summary>
        /// <returns></returns>
        public static bool CheckAppsBaseRegistryKeyByCreatingEntry()
        {
            // Probes write access by walking the same chain registration uses down to the Apps
            // key, without the version and GUID keys, so a passing check leaves those keys in
            // place. Each step runs only when the previous key came back non-null.
            try
            {
                string errorMessage = "";
                RegistryKey appsRegistryKey = null;
                RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.User.GetRegistryHive());
                if (baseKey != null)
                {

                    RegistryKey softwareRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(baseKey, RegistyConstants.Software, true, ref errorMessage);
                    if (softwareRegistryKey != null)
                    {
                        RegistryKey ownerRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(softwareRegistryKey, RegistyConstants.Owner, true, ref errorMessage);
                        if (ownerRegistryKey != null)
                        {
                            RegistryKey appLauncherRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(ownerRegistryKey, RegistyConstants.LauncherName, true, ref errorMessage);
                            if (appLauncherRegistryKey != null)
                            {
                                appsRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(appLauncherRegistryKey, RegistyConstants.Apps, true, ref errorMessage);
                            }
                        }
                    }
                }
                // A null Apps key here means some step returned null; the user is told about
                // registry permissions and false is returned.
                if (appsRegistryKey == null)
                {
                    ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageCanNotRegisterApp", "Apps cannot be registred.\nPlease make sure You have permissions to modify Registry keys"));
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception during the walk is shown with its message and also yields false;
                // true is returned only when the Apps key was obtained.
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                return false;
            }

            return true;
        }



        #endregion

        #region IInstaledAppsReader

        /// <summary>
        /// Each subkey name under PathToKeys is taken as the app GUID, and values are read back
        /// under the same names that CreateUpdateAppRegistryValues writes.
        /// </summary>
        public List<SmartRevitAppModel> GetInstalledApps()
        {
            List<SmartRevitAppModel> apps = new List<SmartRevitAppModel>();
            using RegistryKey userBaseKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.User.GetRegistryHive());
            using RegistryKey appsKey = userBaseKey.OpenSubKey(RegistyConstants.PathToKeys);
            if (appsKey != null)
            {
                string[] appGuids = appsKey.GetSubKeyNames();
                if (appGuids != null && appGuids.Length > 0)
                {
                    foreach (string appGuid in appGuids)
                    {
                        // The try wraps a single entry, so a bad key skips only that app and the
                        // scan goes on.
                        try
                        {
                            using RegistryKey appKey = appsKey.OpenSubKey(appGuid);
                            SmartRevitAppModel app = new SmartRevitAppModel();
                            app.AppGUID = appGuid;
                            app.AppConfigLocation = RegistryUtils.RetrieveRegisterValue(appKey, "AppConfiguration");
                            app.AssemblyName = RegistryUtils.RetrieveRegisterValue(appKey, "AssemblyName");
                            // An entry is kept only when both values are non-blank and the
                            // assembly file exists in the AppConfiguration folder. For example,
                            // folder C:\Apps\X with assembly X.dll needs C:\Apps\X\X.dll on disk;
                            // otherwise the entry is ignored.
                            if (!string.IsNullOrWhiteSpace(app.AppConfigLocation) && !string.IsNullOrWhiteSpace(app.AssemblyName))
                            {
                                if (File.Exists(Path.Combine(app.AppConfigLocation, app.AssemblyName)))
                                {
                                    // bool.TryParse sets the out value to false on failure, so
                                    // this initial true is never used; the model's own default
                                    // stays unless the stored text parses.
                                    bool isVisible = true;
                                    if (bool.TryParse(RegistryUtils.RetrieveRegisterValue(appKey, "IsVisibleInAppWindow"), out isVisible))
                                    {
                                        app.IsVisibleInAppWindow = isVisible;
                                    }
                                    bool isCreateRevitToolbar = false;
                                    if (bool.TryParse(RegistryUtils.RetrieveRegisterValue(appKey, "RevitToolbarIsVisible"), out isCreateRevitToolbar))
                                    {
                                        app.IsCreateRevitToolbar = isCreateRevitToolbar;
                                    }
                                    // A manager without an assembly, used only to carry the stored
                                    // panel and tab names; LoadInstalledAppsModel replaces it with
                                    // one bound to the loaded assembly.
                                    app.ToolbarManager = new AppRevitToolbarManager();
                                    app.ToolbarManager.CreatedPanelName = RegistryUtils.RetrieveRegisterValue(appKey, "RevitToolbarPanelName");
                                    app.ToolbarManager.CreatedTabName = RegistryUtils.RetrieveRegisterValue(appKey, "RevitToolbarTabName");
                                    app.HelpUrl = RegistryUtils.RetrieveRegisterValue(appKey, "EHelpUrl");
                                    app.Description = RegistryUtils.RetrieveRegisterValue(appKey, "Description");
                                    app.AppName = RegistryUtils.RetrieveRegisterValue(appKey, "AppName");
                                    try
                                    {
                                        // TryParse leaves the model's default when the name is
                                        // unknown; Enum.TryParse also accepts numeric strings.
                                        string appCommerceType = RegistryUtils.RetrieveRegisterValue(appKey, "AppCommerceType");
                                        if (!string.IsNullOrWhiteSpace(appCommerceType))
                                        {
                                            AppCommercialType commercialType = AppCommercialType.Commercial;
                                            if (Enum.TryParse(appCommerceType, out commercialType))
                                            {
                                                app.AppCommerceType = commercialType;
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }
                                    try
                                    {
                                        string appToolGroupType = RegistryUtils.RetrieveRegisterValue(appKey, "ToolGroup");
                                        if (!string.IsNullOrWhiteSpace(appToolGroupType))
                                        {
                                            // Enum.Parse throws on an unknown name; the
                                            // surrounding catch absorbs that, so ToolGroup keeps
                                            // its default and the app is still listed.
                                            app.ToolGroup = (ToolGroup)Enum.Parse(typeof(ToolGroup), appToolGroupType);
                                        }
                                    }
                                    catch
                                    {

                                    }

                                    // Reads further app data from the assembly file. It runs
                                    // before Version is assigned, so the registry Version is the
                                    // one the model ends with.
                                    ReadAppFromDtxController controller = new ReadAppFromDtxController();
                                    controller.ReadApp(app, Path.Combine(app.AppConfigLocation, app.AssemblyName));
                                    // The version the app is registered under names its install folder.
                                    app.Version = RegistryUtils.RetrieveRegisterValue(appKey, "Version");

                                    apps.Add(app);
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
            return apps;
        }

        /// <summary>
        /// Turns the registry list into loaded apps. Each app that is not awaiting uninstall and
        /// whose assembly loads gets its menus, a toolbar manager bound to that assembly and its
        /// stored toolbar state, then is added to InstalledAppsModel.LoadedApps. A failure for one
        /// app is swallowed and the rest still load.
        /// </summary>
        public void LoadInstalledAppsModel()
        {
            try
            {
                List<SmartRevitAppModel> installedApps = this.GetInstalledApps();
                foreach (SmartRevitAppModel app in installedApps)
                {
                    // Apps awaiting a delayed uninstall are skipped here, so their assemblies are
                    // not loaded.
                    if (!DelayedUninstallController.DelayedAppsForUninstall.IsAppMarkedForUninstall(app.AppGUID))
                    {
                        try
                        {
                            // A null result from LoadAssembly skips the app without raising an
                            // exception.
                            app.Assembly = LoadAssembly(app.AssemblyLocation);
                            if (app != null && app.Assembly != null)
                            {
                                DocableMenu docableMenu = DocableMenuLoader.LoadMenus(app);
                                app.ToolbarManager = new AppRevitToolbarManager(app.Assembly);
                                // The manager was just replaced, so the panel and tab names read
                                // by GetInstalledApps are gone; this re-reads them and the toolbar
                                // flag into the new manager.
                                GetAppToolbarCreated(app);
                                // The app is added before its toolbar is created, so it stays in
                                // LoadedApps even if AppRevitToolbarManager.Create throws.
                                InstalledAppsModel.LoadedApps.Add(app);
                                // A toolbar is built during start-up for apps flagged for one, and
                                // in any phase for an app that yielded no docable menu. For
                                // example, an app with a menu and the flag false gets none.
                                if ((Start.IsApplicationInOnStartPhase && app.IsCreateRevitToolbar) || docableMenu == null)
                                {
                                    AppRevitToolbarManager.Create(app);
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Set IsVisibleAtStart - IsVisibleInFavorites and RevitToolbarIsVisible using registry
        /// </summary>
        /// <param name="visibleToolsInFavorites"> only accepted excel apps, visible at start </param>
        /// <param name="visibleToolsInRevitRibbonMenu">only accepted excel apps, visible at create revit toolbar</param>
        public static void SetVisibleInFavoritesAndRibbonMenu(Session session, List<App> visibleToolsInFavorites, List<App> visibleToolsInRevitRibbonMenu)
        {
            // Applies install-time choices. For each registered app whose AppName exactly equals
            // the Name of an entry in either list, the matching value is set to "true". False is
            // never written, so apps absent from the lists keep their stored values. Errors are
            // logged per app when a session exists, and then skipped.
            try
            {
                RegistryKey userBaseKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.User.GetRegistryHive());
                RegistryKey appsKey = userBaseKey.OpenSubKey(RegistyConstants.PathToKeys);
                if (appsKey != null)
                {
                    string[] appGuids = appsKey.GetSubKeyNames();
                    if (appGuids != null && appGuids.Length > 0)
                    {
                        foreach (string appGuid in appGuids)
                        {
                            try
                            {
                                // Opened writable because values are written below.
                                RegistryKey appKey = appsKey.OpenSubKey(appGuid, true);
                                {
                                    string appName = RegistryUtils.RetrieveRegisterValue(appKey, "AppName");
                                    if (!string.IsNullOrWhiteSpace(appName))
                                    {
                                        if (session != null)
                                        {
                                            // Only apps that match at least one list are logged.
                                            if ((!CollectionUtils.IsNullOrEmptyIList(visibleToolsInFavorites) && visibleToolsInFavorites.Any(x => x.Name == appName)) ||
                                                (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInRevitRibbonMenu) && visibleToolsInRevitRibbonMenu.Any(x => x.Name == appName)))
                                            {
                                                session.Log(string.Format("TOOlS4BIM DOCK : Reading app {0}", appName));
                                            }
                                        }
                                        if (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInFavorites))
                                        {
                                            if (visibleToolsInFavorites.Any(x => x.Name == appName))
                                            {
                                                RegistryUtils.CreateUpdateValueKey(appKey, "IsVisibleInAppWindow", "true");
                                            }
                                        }
                                        if (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInRevitRibbonMenu))
                                        {
                                            if (visibleToolsInRevitRibbonMenu.Any(x => x.Name == appName))
                                            {
                                                RegistryUtils.CreateUpdateValueKey(appKey, "RevitToolbarIsVisible", "true");
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                if (session != null)
                                {
                                    session.Log(string.Format("ERROR : Set visible in favorites and ribbon menu error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (session != null)
                {
                    session.Log(string.Format("ERROR : Set visible in favorites and ribbon menu error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Returns null both for a blank location and for any load failure, so callers test for
        /// null instead of catching.
        /// </summary>
        public static Assembly LoadAssembly(string AssemblyLocation)
        {
            Assembly assembly = null;
            if (!string.IsNullOrWhiteSpace(AssemblyLocation))
            {
                try
                {
                    assembly = Assembly.LoadFrom(AssemblyLocation);
                }
                catch
                {
                    assembly = null;
                }
            }
            return assembly;
        }
        #endregion
    }
}
