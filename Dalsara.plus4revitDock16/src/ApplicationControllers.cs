/*
 * Static coordinator for the dock's app store that turns app clicks into download, update, open or
 * activation, and reports the results. The (bool) constructor wires the chain: AppDownloader
 * events feed MsiAppInstaller, whose AppInstalled, AppsInstalled and AppsUpdateInstalled events
 * return to the handlers here, which reload MyApps, raise AppsReloaded and show a summary. All
 * state is static and shared, including MyApps, the downloader, MainFrame and the list of apps
 * updated this Revit session. That list, together with delayed uninstalls, puts an app in the
 * restart state that blocks further clicks. The "Updating" text placed in an app's State before
 * download is what later makes the install handlers report an update instead of an install, and
 * many methods end failures silently in an empty catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tallenex.Dock.Api.Model;
using Tallenex.Dock.Api.Model.Apps;
using Ac.Gui.Forms;
using Ac.Mui;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Controllers.AppStore;
using Dalsara.plus4revitDock16.Controllers.UninstallApp;
using Dalsara.plus4revitDock16.Controllers.UpdateApp;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.Activation;
using Dalsara.plus4revitDock16.Utils;
using Dalsara.plus4revitDock16.Views.WPF;
using Microsoft.Win32;
using System.Windows.Controls;
using Dalsara.plus4revitDock16.Models.AppStore;


namespace Dalsara.plus4revitDock16
{

    public class ApplicationControllers
    {

        /// <summary>
        /// Holds the app whose trial was last requested; GetTrialClicked sets it just before
        /// showing the trial form.
        /// </summary>
        public static Tallenex.Dock.Api.Model.Apps.AppDescription AppForTrial;
        /// <summary>
        /// GUIDs of apps updated since Revit started. AppUpdated adds each one once, membership
        /// puts the app in the restart state so AppClicked refuses it, and lookups are exact,
        /// case-sensitive string matches.
        /// </summary>
        public static List<string> AppsUpdatedInThisRevitSession = new List<string>();
        public static System.Action AfterUninstall;

        #region AppsReloads
        /// <summary>
        /// Backing delegate for AppsReloaded. It is raised after MyApps is reloaded by the full and
        /// lite reloads and by AppInstalled and AppsInstalled, but not by AppsInstalledUpdate.
        /// </summary>
        static event Action _AppsReloaded;
        public static event Action AppsReloaded
        {
            add { _AppsReloaded += value; }
            remove { _AppsReloaded -= value; }
        }
        #endregion

        #region ActivateAppClick
        /// <summary>
        /// Holds at most one handler. Adding a handler that is not already present clears the
        /// previous one first, so the latest subscriber replaces the old one. Adding the same
        /// handler again is ignored.
        /// </summary>
        private static Action<AppDescription> _ActivateAppClick;
        public static event Action<AppDescription> ActivateAppClick
        {
            add
            {
                if (_ActivateAppClick == null || _ActivateAppClick.GetInvocationList().Contains(value) == false)
                {
                    _ActivateAppClick = null;
                    _ActivateAppClick += value;
                }
            }
            remove { _ActivateAppClick -= value; }
        }
        #endregion

        #region StoreTabLoaded
        /// <summary>
        /// Same single-handler rule as ActivateAppClick: a new subscriber replaces the previous
        /// one, and a repeat subscription is ignored.
        /// </summary>
        private static Action _StoreTabLoaded;
        public static event Action StoreTabLoaded
        {
            add
            {
                if (_StoreTabLoaded == null || _StoreTabLoaded.GetInvocationList().Contains(value) == false)
                {
                    _StoreTabLoaded = null;
                    _StoreTabLoaded += value;
                }
            }
            remove { _StoreTabLoaded -= value; }
        }
        #endregion


        #region Properties

        public static Dalsara.plus4revitDock16.Views.NewsModel News
        {
            get { return news; }
            set { news = value; }
        }

        private static Models.MyApps.MyAppsModel _myApps;
        public static Models.MyApps.MyAppsModel MyApps
        {
            get { return _myApps; }
            set { _myApps = value; }
        }

        private static Controllers.UpdateCheckController _dockUpdateChecker;
        public static Controllers.UpdateCheckController DockUpdateChecker
        {
            get { return _dockUpdateChecker; }
            set { _dockUpdateChecker = value; }
        }


        /// <summary>
        /// Created only by the (bool) constructor; until that runs, AppsDownloader returns null.
        /// </summary>
        private static AppDownloader _appsDownloader;

        public static AppDownloader AppsDownloader
        {
            get { return _appsDownloader; }
        }
        #endregion



        /// <summary>
        /// Sets up nothing; all static members keep whatever values they already had.
        /// </summary>
        public ApplicationControllers()
        {
        }

        /// <summary>
        /// Wires the download-to-install chain and the store commands, and replaces MyApps with a
        /// new, not yet loaded model. It must run before any install, update or click handling uses
        /// AppsDownloader or MyApps.
        /// </summary>
        public ApplicationControllers(bool init)
        {
            _appsDownloader = new AppDownloader();
            // A single download goes to InstallApp, a batch to InstallApps and an update batch to
            // InstallAppsForUpdate; the installer's matching events come back to the handlers
            // subscribed below.
            _appsDownloader.AppDownloaded += MsiAppInstaller.InstallApp;
            _appsDownloader.AppsDownloaded += MsiAppInstaller.InstallApps;
            _appsDownloader.AppsDownloadedForUpdate += MsiAppInstaller.InstallAppsForUpdate;

            MsiAppInstaller.AppInstalled += AppInstalled;
            MsiAppInstaller.AppsInstalled += AppsInstalled;
            MsiAppInstaller.AppsUpdateInstalled += AppsInstalledUpdate;

            _myApps = new Dalsara.plus4revitDock16.Models.MyApps.MyAppsModel();

            // This is an assignment, so it replaces any earlier click handler, while
            // GetTrialRequested is added to with +=.
            AppCommands.AppClicked = AppStoreButtonClick;
            AppCommands.GetTrialRequested += GetTrialClicked;
        }

        #region Methods

        public static string ErrorMessageOnConnection { get; set; }

        /// <summary>
        /// Reads licences first and then reloads the app list, in that order. No exception is
        /// caught here, so a failure also skips the AppsReloaded event.
        /// </summary>
        public static void ReloadMyAppsFull()
        {
            MyApps.ReadLicences();
            MyApps.ReLoadMyApps();
            // The update checker is built once, from the newest dock in the shop list at the first
            // full reload; later full reloads keep that first checker.
            if (_dockUpdateChecker == null)
            {
                _dockUpdateChecker = new UpdateCheckController(MyApps.GetLattestDockFromShop());
            }

            if (_AppsReloaded != null)
            {
                _AppsReloaded();
            }
        }

        /// <summary>
        /// Reloads the list without re-reading licences or touching the update checker. Any failure
        /// is swallowed, and AppsReloaded is then not raised.
        /// </summary>
        public static void ReloadMyAppsLite()
        {
            try
            {
                MyApps.ReLoadMyApps();

                if (_AppsReloaded != null)
                {
                    _AppsReloaded();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Re-reads licences in the shared valid-licence set only; no list is reloaded and no event
        /// is raised.
        /// </summary>
        public static void ActivationCompleted(System.Threading.Tasks.TaskScheduler uiContext)
        {
            ActivatedAppsController.ValidLicencesSingleton.ReadLicences();

        }

        /// <summary>
        /// Updates activation status in the shop list and then in the installed list, and raises
        /// the collection-changed notification so bound views refresh. Only that last step is
        /// guarded.
        /// </summary>
        public static void RefreshActivationInShop()
        {
            var appsShop = MyApps.GetAvailableShopApps();
            ActivatedAppsController.RefreshStatusOfActivatedApps(appsShop);
            ActivatedAppsController.RefreshStatusOfActivatedApps(MyApps.MyApps);
            try
            {
                MyApps.MyApps.RaiseOnCollectionChanged();
            }
            catch 
            {
                
            }
            
        }

        /// <summary>
        /// True when some installed app matches an activated short name, ignoring case, and can be
        /// installed. For example, activatedApps ["abc"] and an app with AppShortName "ABC" whose
        /// CanBeInstalled() is true give true. Null or empty input, a missing list or any exception
        /// give false.
        /// </summary>
        internal static bool CheckIfAnyAppCouldBeInstalledAfterActivation(List<string> activatedApps)
        {
            bool isAppCouldBeInstalledAfterActivation = false;
            try
            {
                if (CollectionUtils.IsNullOrEmptyIList(activatedApps) == false && MyApps != null &&
                    MyApps.MyApps != null && MyApps.MyApps.Count > 0)
                {

                    var apps = MyApps.MyApps.ToList();
                    isAppCouldBeInstalledAfterActivation = apps.Any(x => activatedApps.Any(app => string.Equals(app, x.AppShortName, StringComparison.OrdinalIgnoreCase) && x.CanBeInstalled()));
                }
            }
            catch
            {
            }

            return isAppCouldBeInstalledAfterActivation;
        }

        /// <summary>
        /// Collects every matching app that can be installed and is not waiting for a restart, then
        /// installs them as one batch through InstallAppsClicked. It returns false on every path,
        /// whatever happens.
        /// </summary>
        internal static bool InstallAllAfterActivation(List<string> activatedApps)
        {

            try
            {
                if (CollectionUtils.IsNullOrEmptyIList(activatedApps) == false && MyApps != null &&
                    MyApps.MyApps != null && MyApps.MyApps.Count > 0)
                {

                    var apps = MyApps.MyApps.ToList();
                    var appsToInstall = apps.FindAll(x => activatedApps.Any(app => string.Equals(app, x.AppShortName, StringComparison.OrdinalIgnoreCase) && x.CanBeInstalled() && IsAppInRestartState(x.AppGUID) == false));
                    if (CollectionUtils.IsNullOrEmptyIList(appsToInstall) == false)
                    {
                        InstallAppsClicked(appsToInstall);
                    }

                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Routes a click. An app waiting for a Revit restart gets a message and nothing else.
        /// Otherwise an app with no installer URL gets a message, and the rest are handled by
        /// install status. Any status other than the three cases does nothing, and any exception
        /// ends the click silently.
        /// </summary>
        public static void AppClicked(AppDescription app)
        {
            try
            {
                // IsAppInRestartState is true only in these two cases, so exactly one of the two
                // messages below is shown.
                if (IsAppInRestartState(app.AppGUID) == true)
                {
                    if (DelayedUninstallController.DelayedAppsForUninstall.IsAppInstalledAndMarkedForUninstall(app.AppGUID))
                    {
                        ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageAppMarkedForUninstalInSessionPleaseRestartReviToComplete", "\"{0}\" was marked for uninstall in this Revit session.\n\nPlease restart Revit to complete the uninstall first."),
                            app.AppName));
                        return;
                    }
                    else
                    {
                        if (IsAppUpdatedInThisRevitSession(app.AppGUID))
                        {
                            ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageAppWasUpdatedInSessionPleaseRestartRevit", "\"{0}\" was updated in this Revit session.\n\nPlease restart Revit to start using the updated version."), app.AppName));
                            return;
                        }
                    }
                }
                else
                {

                    if (String.IsNullOrWhiteSpace(app.InstallerUrl))
                    {
                        ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageAppIsNotAvailableInStore", "App \"{0}\" is not available at this moment. Please contact provider for detailed information."),
                            app.AppName));
                        return;
                    }

                    switch (app.AppInstallStatus)
                    {
                        case AppStoreStatus.NotInstalled:
                            // A pack installs each of its tools that the shop lists under the
                            // exact, case-sensitive same name and that is not yet installed. Each
                            // tool goes through its own DownloadAndInstallApp call.
                            if (app is Pack)
                            {
                                var pack = app as Pack;
                                var shopApps = MyApps.GetAvailableShopApps();
                                foreach (var packToolName in pack.ToolsInPack)
                                {
                                    // A tool name not found in the shop list is skipped, and the
                                    // remaining tools still install.
                                    var product = shopApps.Apps.FirstOrDefault(x => x.AppName == packToolName);
                                    if (product != null && product.IsAppInstalled() == false)
                                    {
                                        DownloadAndInstallApp(product);
                                    }
                                }
                            }
                            else
                            {
                                DownloadAndInstallApp(app);
                            }
                            break;
                        case AppStoreStatus.Installed:
                            // An installed paid app with no trial or activation goes to the
                            // activation handler instead of opening; if none is subscribed the
                            // click does nothing. Third-party apps carry their vendor's licence.
                            if (app.AppCommerceType != AppCommercialType.Free && app.AppCommerceType != AppCommercialType.ThirdPartyActivation && app.IsAppTrialOrActivated() == false)
                            {
                                if (_ActivateAppClick != null)
                                {
                                    _ActivateAppClick.Invoke(app);
                                }
                                return;
                            }
                            else
                            {
                                OpenApp(app);
                            }
                            break;
                        case AppStoreStatus.Installed_Update_Available:
                            // UpdateApp has no exception handling of its own; its errors end in
                            // this method's catch.
                            UpdateApp(app);
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks that the temp folder can be accessed and that the registry base key can be
        /// created before queuing the batch; a failed registry check returns with no message. Both
        /// checks run even for a null or empty list.
        /// </summary>
        public static void InstallAppsClicked(List<AppDescription> apps)
        {
            try
            {
                string initialPath = GetTemporaryPath();
                string error = "";
                if (PermissionsChecker.CheckPermissionsInFolder(initialPath, ref error, true))
                {
                    if (RegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry())
                    {
                        if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                        {
                            apps.ForEach(delegate(AppDescription x)
                            {
                                if (x.AppInstallStatus == AppStoreStatus.Installed_Update_Available)
                                {
                                    // The install handlers later compare State's text with a fresh
                                    // lookup of this same localized string, so a match marks the
                                    // app as updated instead of newly installed.
                                    x.State = Localization.GetString("messageUpdating", "Updating");
                                }
                            });

                            AppsDownloader.DownloadApps(apps);
                        }
                    }
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), initialPath, error));

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the GUID string; any exception gives false.
        /// </summary>
        public static bool IsAppUpdatedInThisRevitSession(string appGuid)
        {
            try
            {
                return AppsUpdatedInThisRevitSession.Contains(appGuid);
            }
            catch
            {
            }
            return false;
        }


        /// <summary>
        /// Stores the app GUID in UiStateModel before navigating, then clicks the apps button in
        /// code. Nothing happens when app or MainFrame is null, or when no element named btnApps is
        /// found.
        /// </summary>
        public static void OpenApp(AppDescription app)
        {
            try
            {
                if (app != null && MainFrame != null)
                {
                    UiStateModel.ActiveAppGuid = app.AppGUID;

                    MainFrame.Source = new Uri("AppsMainWindow.xaml", UriKind.Relative);

                    var btnApps = MainFrame.FindName("btnApps");
                    if (btnApps != null)
                    {
                        var btnAppsButton = btnApps as Button;
                        btnAppsButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets OpenMyTools, navigates to the store page, clicks its store button in code and
        /// selects the third tab (index 2). The tab control is looked up on the frame first and
        /// then on the page shown in it; if neither lookup finds it, no tab changes.
        /// </summary>
        public static void OpenMyToolsTab()
        {
            try
            {
                if (MainFrame != null)
                {

                    OpenMyTools = true;
                    MainFrame.Source = new Uri("AppStoremainWindow.xaml", UriKind.Relative);

                    var btnStore = MainFrame.FindName("btnStore");
                    if (btnStore != null)
                    {
                        Button btnStoreButton = btnStore as Button;
                        btnStoreButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                        var tabStore = MainFrame.FindName("appStoreTabControl");
                        if (tabStore != null)
                        {
                            TabControl appStoreTabControl = tabStore as TabControl;
                            appStoreTabControl.SelectedIndex = 2;
                        }
                        else
                        {
                            // If the frame holds no Page, mainPage is null, and the exception that
                            // follows ends in the empty catch.
                            var mainPage = MainFrame.Content as Page;
                            var tabStoreInPage = mainPage.FindName("appStoreTabControl");
                            if (tabStoreInPage != null)
                            {
                                TabControl appStoreTabControl = tabStoreInPage as TabControl;
                                appStoreTabControl.SelectedIndex = 2;
                            }
                        }



                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the same folder and registry checks as DownloadAndInstallApp, but first tags the
        /// app "Updating". That tag makes AppInstalled report an update and add the app to the
        /// session-updated list. Exceptions propagate to the caller.
        /// </summary>
        public static void UpdateApp(AppDescription app)
        {
            string initialPath = GetTemporaryPath();
            string error = "";
            if (PermissionsChecker.CheckPermissionsInFolder(initialPath, ref error, true))
            {

                if (RegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry())
                {
                    app.State = Localization.GetString("messageUpdating", "Updating");
                    AppsDownloader.DownloadApp(app);
                }
            }
            else
            {
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), initialPath, error));

            }
        }

        /// <summary>
        /// Downloads a single app without a state tag, so the later install is reported as a plain
        /// install. A failed registry check skips the download with no message, and exceptions
        /// propagate.
        /// </summary>
        public static void DownloadAndInstallApp(AppDescription app)
        {
            string initialPath = GetTemporaryPath();
            string error = "";
            if (PermissionsChecker.CheckPermissionsInFolder(initialPath, ref error, true))
            {
                if (RegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry())
                {

                    AppsDownloader.DownloadApp(app);
                }
            }
            else
            {
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), initialPath, error));

            }
        }

        /// <summary>
        /// Handles a single completed install. After the reload it looks the app up again, and only
        /// an app that is found and no longer NotInstalled counts as a success; any other app gets
        /// no message. On success, older versions are marked for clearing, and an "Updating" tag
        /// also records the app as updated and switches to the update message.
        /// </summary>
        public static void AppInstalled(AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    MyApps.ReLoadMyApps();
                    if (_AppsReloaded != null)
                    {
                        _AppsReloaded();
                    }

                    var myApp = MyApps.FindApp(app.AppGUID);
                    if (myApp != null && myApp.AppInstallStatus != AppStoreStatus.NotInstalled)
                    {
                        DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall(app.AppGUID);
                        string messageSucess = String.Format(Localization.GetString("messageSucessfullyInstalled", "\"{0}\" was sucessfully installed"), app.AppName);
                        // State is compared as text against the same localized "Updating" string
                        // that was set before the download.
                        if (app.State != null && (app.State.ToString() == Localization.GetString("messageUpdating", "Updating")))
                        {
                            AppUpdated(app.AppGUID);
                            messageSucess = String.Format(Localization.GetString("messageSucessfullyUpdated", "\"{0}\" was sucessfully updated to version {1}"), app.AppName, app.GetDisplayVersion(true)) + System.Environment.NewLine + System.Environment.NewLine + Localization.GetString("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
                        }

                        ModalContentMessageBoxUtils.ShowMessage(messageSucess);
                    }


                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Batch form of AppInstalled: it reloads once, then builds one message with an entry for
        /// each app that the reloaded list shows as installed, separated by blank lines. For
        /// example, A installed and B updated give A's install text, a blank line, then B's update
        /// text. If no app succeeded, no message is shown.
        /// </summary>
        public static void AppsInstalled(List<AppDescription> apps)
        {

            try
            {
                if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                {
                    MyApps.ReLoadMyApps();
                    if (_AppsReloaded != null)
                    {
                        _AppsReloaded();
                    }

                    var messageSucessAll = "";

                    foreach (var appInstalled in apps)
                    {
                        var myApp = MyApps.FindApp(appInstalled.AppGUID);
                        if (myApp != null && myApp.AppInstallStatus != AppStoreStatus.NotInstalled)
                        {
                            DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall(appInstalled.AppGUID);
                            string messageSucess = String.Format(Localization.GetString("messageSucessfullyInstalled", "\"{0}\" was sucessfully installed"), appInstalled.AppName);
                            if (appInstalled.State != null && (appInstalled.State.ToString() == Localization.GetString("messageUpdating", "Updating")))
                            {
                                AppUpdated(appInstalled.AppGUID);
                                messageSucess = String.Format(Localization.GetString("messageSucessfullyUpdated", "\"{0}\" was sucessfully updated to version {1}"), appInstalled.AppName, appInstalled.GetDisplayVersion(true)) + System.Environment.NewLine + Localization.GetString("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
                            }


                            if (String.IsNullOrWhiteSpace(messageSucessAll))
                                messageSucessAll += messageSucess;
                            else
                                messageSucessAll += System.Environment.NewLine + System.Environment.NewLine + messageSucess;
                        }
                    }

                    if (String.IsNullOrWhiteSpace(messageSucessAll) == false)
                    {
                        ModalContentMessageBoxUtils.ShowMessage(messageSucessAll);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles an auto-update batch. Unlike AppsInstalled, it neither reloads MyApps nor raises
        /// AppsReloaded, so FindApp checks the list as it was already loaded. Before the WinForms
        /// message box it hides any progress window, such as the one AutoUpdateAllAps shows during
        /// this work.
        /// </summary>
        public static void AppsInstalledUpdate(List<SmartRevitAppBase> apps)
        {


            try
            {
                if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                {

                    var messageSucessAll = "";

                    foreach (var appInstalled in apps)
                    {
                        var myApp = MyApps.FindApp(appInstalled.AppGUID);
                        if (myApp != null && myApp.AppInstallStatus != AppStoreStatus.NotInstalled)
                        {
                            DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall(appInstalled.AppGUID);
                            var messageSucess = String.Format(Localization.GetString("messageSucessfullyInstalled", "\"{0}\" was sucessfully installed"), appInstalled.AppName);
                            if (appInstalled.State != null && (appInstalled.State.ToString() == Localization.GetString("messageUpdating", "Updating")))
                            {
                                AppUpdated(appInstalled.AppGUID);
                                messageSucess = String.Format(Localization.GetString("messageSucessfullyUpdated", "\"{0}\" was sucessfully updated to version {1}"), appInstalled.AppName, appInstalled.GetDisplayVersion(true)) + System.Environment.NewLine + Localization.GetString("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
                            }


                            if (String.IsNullOrWhiteSpace(messageSucessAll))
                                messageSucessAll += messageSucess;
                            else
                                messageSucessAll += System.Environment.NewLine + System.Environment.NewLine + messageSucess;
                        }
                    }

                    if (String.IsNullOrWhiteSpace(messageSucessAll) == false)
                    {
                        if (Ac.Gui.Forms.Progress.IsShown)
                        {
                            Ac.Gui.Forms.Progress.Hide();
                        }
                        System.Windows.Forms.MessageBox.Show(messageSucessAll, Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }

                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Set as AppCommands.AppClicked by the constructor; it drops null apps before routing them
        /// through AppClicked.
        /// </summary>
        public static void AppStoreButtonClick(AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    AppClicked(app);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the app in AppForTrial before showing the trial form, so the chosen app can be
        /// read from that field.
        /// </summary>
        public static void GetTrialClicked(AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    ApplicationControllers.AppForTrial = app;

                    var page = VisualTreeUtils.FindAncestor<Page>(ApplicationControllers.MainFrame);

                    ModalContentMessageBoxUtils.ShowTrialForm();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the GUID only once, so repeats are ignored. From then on, IsAppInRestartState is
        /// true for that app.
        /// </summary>
        public static void AppUpdated(string appGuid)
        {
            try
            {
                if (AppsUpdatedInThisRevitSession.Contains(appGuid) == false)
                {
                    AppsUpdatedInThisRevitSession.Add(appGuid);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// True for an app marked for uninstall or updated this session, the two cases in which
        /// AppClicked shows a restart message and does nothing else.
        /// </summary>
        public static bool IsAppInRestartState(string appGuid)
        {
            return DelayedUninstallController.DelayedAppsForUninstall.IsAppInstalledAndMarkedForUninstall(appGuid) || AppsUpdatedInThisRevitSession.Contains(appGuid);
        }

        /// <summary>
        /// Appends a fixed folder name with a trailing backslash to the system temp path; for
        /// example, a temp path of C:\Temp\ gives C:\Temp\TOOLS4BIM\. The permission checks before
        /// each download run against this folder.
        /// </summary>
        public static string GetTemporaryPath()
        {
            string appFolderName = "TOOLS4BIM\\";
            return System.IO.Path.GetTempPath() + appFolderName;
        }


        #endregion

        #region Methods Inner

        /// <summary>
        /// Calls the ActivateAppClick handler directly. If none is set, the call throws and the
        /// empty catch turns it into a no-op.
        /// </summary>
        public static void RaiseActivateAppClick(AppDescription app)
        {
            try
            {
                _ActivateAppClick(app);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises StoreTabLoaded only when a handler is set, and swallows any exception the handler
        /// throws.
        /// </summary>
        internal static void RaiseStoreTabLoaded()
        {
            try
            {
                if (_StoreTabLoaded != null)
                {
                    _StoreTabLoaded();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the two-letter language from the theme settings and falls back to "en" when it is
        /// blank. It then applies the language to the app-domain setting and to Localization, in
        /// that order.
        /// </summary>
        public static void SetAcMuiLanguage()
        {
            try
            {
                string language = Dalsara.plus4revitDock16.Views.Themes.ThemeManager.GetValue("LanguageTwoLetters");
                if (String.IsNullOrWhiteSpace(language))
                {
                    language = "en";
                }

                Utils.ConfigAppDomain.SetDesiredLanguage(language);
                Localization.Language = language;
            }
            catch
            {

            }

        }


        #endregion

        #region FIELDS AND PROPERTYS
        public static Dalsara.plus4revitDock16.Views.DocVendor Vendor = Dalsara.plus4revitDock16.Views.DocVendor.AGA;
        private static Dalsara.plus4revitDock16.Views.NewsModel news = new Dalsara.plus4revitDock16.Views.NewsModel();

        /// <summary>
        /// The frame that hosts the dock pages; OpenApp and OpenMyToolsTab do nothing while it is
        /// null.
        /// </summary>
        public static System.Windows.Controls.Frame MainFrame;
        /// <summary>
        /// Set by OpenMyToolsTab before it navigates to the store page; nothing in this class
        /// clears it.
        /// </summary>
        public static bool OpenMyTools = false;

        public static string CurrentRevitVersion = "2016";

        #endregion

        #region Inner AutoUpdateApps

        /// <summary>
        /// Collects each listed app with an update available, but only when MyApps reports a
        /// nonzero update count, and updates them as one batch behind a progress window. When no
        /// app needs an update, no progress window appears.
        /// </summary>
        internal static void AutoUpdateAllAps()
        {
            try
            {
                List<AppDescription> appsForUpdate = new List<AppDescription>();

                if (CollectionUtils.IsNullOrEmptyIList(MyApps.MyApps) == false && MyApps.AppUpdateCount > 0)
                {
                    foreach (AppDescription app in MyApps.MyApps)
                    {

                        if (app != null)
                        {
                            if (app.AppInstallStatus == AppStoreStatus.Installed_Update_Available)
                            {
                                appsForUpdate.Add(app);
                            }
                        }

                    }
                }


                if (CollectionUtils.IsNullOrEmptyIList(appsForUpdate) == false)
                {
                    // The updates run on this thread; whatever they leave shown is closed after them.
                    Ac.Gui.Forms.Progress.Show(Localization.GetString("messageAutoUpdatingTools4BimApps", "Updating Dock applications"), true);
                    UpdateAppsClicked(appsForUpdate.ToList());
                    if (Ac.Gui.Forms.Progress.IsShown) { Ac.Gui.Forms.Progress.Hide(); }
                }
            }
            catch
            {
            }
        }




        /// <summary>
        /// Works like InstallAppsClicked but goes through DownloadAppsForUpdate, whose completion
        /// returns through InstallAppsForUpdate to AppsInstalledUpdate. A folder-access error hides
        /// any progress window first and then shows a WinForms error box; a failed registry check
        /// exits silently.
        /// </summary>
        public static void UpdateAppsClicked(List<AppDescription> apps)
        {
            try
            {
                string initialPath = GetTemporaryPath();
                string error = "";

                if (PermissionsChecker.CheckPermissionsInFolder(initialPath, ref error, true))
                {
                    if (RegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry())
                    {
                        if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                        {
                            apps.ForEach(delegate(AppDescription x)
                            {
                                if (x.AppInstallStatus == AppStoreStatus.Installed_Update_Available)
                                {
                                    x.State = Localization.GetString("messageUpdating", "Updating");
                                }
                            });

                            AppsDownloader.DownloadAppsForUpdate(apps);
                        }
                    }
                }
                else
                {
                    if (Ac.Gui.Forms.Progress.IsShown)
                    {
                        Ac.Gui.Forms.Progress.Hide();
                    }
                    System.Windows.Forms.MessageBox.Show(String.Format(Localization.GetString("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), initialPath, error), Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                }

            }
            catch
            {
            }
        }

        #endregion
    }
}
