/*
 * Exposes the tool-store UI actions as static commands for WPF bindings, and supplies one-way
 * converters that turn app state into icons, labels and visibility. Each command property creates
 * a RelayCommand around a static handler the first time it is read, then keeps returning that same
 * instance. Depending on the command, the parameter is an app GUID string, an AppDescription, or a
 * URL given as a string or an XmlNode. Handlers look apps up in InstalledAppsModel and act through
 * the registry, uninstall and application controllers, ModalContentMessageBoxUtils, or the
 * GetTrialRequested and AppClicked hooks. The converters map a visibility flag, install status,
 * commerce type or enum value to pack URIs, localized strings or Visibility.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Web;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using Tallenex.Dock.Api.Model.Apps;
using Ac.Mui;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Controllers.UninstallApp;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Utils;
using Dalsara.plus4revitDock16.Views.Themes;
using Dalsara.plus4revitDock16.Views.Themes.General;
using Dalsara.plus4revitDock16.Views.WPF.Extensions;
using Sp.Agent.Distributor;

namespace Dalsara.plus4revitDock16.Views.WPF
{
    public class AppCommands
    {
        #region Properties

        /// <summary>
        /// Backing fields for the command properties below. Each one stays null until its property
        /// is first read, and then holds the RelayCommand that every binding shares. A property
        /// setter replaces the shared command for all later reads, including null, which makes the
        /// next read build a fresh default command.
        /// </summary>
        private static ICommand _uninstallApp;
        private static ICommand _hideApp;
        private static ICommand _hideAppToolWindow;
        private static ICommand _unhideApp;
        private static ICommand _AppStoreAppClick;
        private static ICommand _openLink;
        private static ICommand _openLinkifNotEmpty;
        private static ICommand _sendSupportMail;
        private static ICommand _getTrial;
        
        private static ICommand _closeTrialWindow;

        private static ICommand _downloadAndRunFile;
        private static ICommand _openGettingStartedLink;
        private static ICommand _openActivateAppInMyToolsTab;


        /// <summary>
        /// Runs OpenActivateApplicationInMyToolsTab with the binding's parameter, which must be an
        /// AppDescription for anything to happen.
        /// </summary>
        public static ICommand OpenActivateAppInMyToolsTab
        {
            get
            {
                if (_openActivateAppInMyToolsTab == null)
                {
                    _openActivateAppInMyToolsTab = new RelayCommand(param => OpenActivateApplicationInMyToolsTab(param));
                }
                return _openActivateAppInMyToolsTab;
            }
            set { _openActivateAppInMyToolsTab = value; }
        }

        /// <summary>
        /// Raised by GetTrialClick with the clicked AppDescription. Subscribers do the work of
        /// starting a trial, because this class only forwards the request.
        /// </summary>
        public static event Action<AppDescription> GetTrialRequested;

        /// <summary>
        /// Closes the current modal content window and ignores the command parameter.
        /// </summary>
        public static ICommand CloseTrialWindow
        {
            get
            {
                if (_closeTrialWindow == null)
                {
                    _closeTrialWindow = new RelayCommand(param => CloseTrialWindowNow(param));
                }

                return _closeTrialWindow;
            }
            set { _closeTrialWindow = value; }
        }

        public static ICommand GetTrial
        {
            get
            {
                if (_getTrial == null)
                {
                    _getTrial = new RelayCommand(param => GetTrialClick(param));
                }

                return _getTrial;
            }
            set { _getTrial = value; }
        }

        /// <summary>
        /// Forwards an AppDescription parameter to the AppClicked delegate. Any other parameter
        /// type is ignored.
        /// </summary>
        public static ICommand AppStoreAppClick
        {
            get
            {
                if (_AppStoreAppClick == null)
                {
                    _AppStoreAppClick = new RelayCommand(param => AppClick(param));
                }

                return _AppStoreAppClick;
            }
            set { _AppStoreAppClick = value; }
        }

        /// <summary>
        /// Opens the parameter as a link through OpenUrl. If the parameter is empty, OpenUrl uses a
        /// theme value in its place.
        /// </summary>
        public static ICommand OpenLink
        {
            get
            {
                if (_openLink == null)
                {
                    _openLink = new RelayCommand(param => OpenUrl(param));
                }

                return _openLink;
            }
            set { _openLink = value; }
        }

        /// <summary>
        /// Unlike OpenLink, this command does nothing for an empty parameter and has no fallback
        /// value.
        /// </summary>
        public static ICommand OpenLinkIfNotEmpty
        {
            get
            {
                if (_openLinkifNotEmpty == null)
                {
                    _openLinkifNotEmpty = new RelayCommand(param => OpenUrlIfNotEmpty(param));
                }

                return _openLinkifNotEmpty;
            }
            set { _openLinkifNotEmpty = value; }
        }

        /// <summary>
        /// Sends a value that starts with "mailto" to the support-mail helper. Any other non-empty
        /// value is opened as a link.
        /// </summary>
        public static ICommand SupportMailWithLicenses
        {
            get
            {
                if (_sendSupportMail == null)
                {
                    _sendSupportMail = new RelayCommand(param => SendSupportMailWithLicenses(param));
                }

                return _sendSupportMail;
            }
            set { _sendSupportMail = value; }
        }

        public static ICommand OpenGettingStartedLink
        {
            get
            {
                if (_openGettingStartedLink == null)
                {
                    // The command parameter is ignored here. The link always comes from the theme,
                    // and because it passes through OpenUrl, an empty theme link also gets
                    // OpenUrl's fallback.
                    _openGettingStartedLink = new RelayCommand(param =>
                    {
                        var link = ThemeManager.GetGettingStartedLink();
                        OpenUrl(link);
                    });
                }

                return _openGettingStartedLink;
            }
            set { _openGettingStartedLink = value; }
        }

        public static ICommand UninstallApp
        {
            get
            {
                if (_uninstallApp == null)
                {
                    // Expects the app GUID as the parameter. The uninstall asks the user to
                    // confirm first, so a click can still end with no change.
                    _uninstallApp = new RelayCommand(param => UninstallApplication(param));
                }

                return _uninstallApp;
            }
            set { _uninstallApp = value; }
        }

        public static ICommand HideAppToolWindow
        {
            get
            {
                if (_hideAppToolWindow == null)
                {
                    // Same handler as HideApp, but the true flag makes it also show the user a
                    // hint about how to unhide the tool.
                    _hideAppToolWindow = new RelayCommand(param => HideApplication(param, true) );
                }

                return _hideAppToolWindow;
            }
            set { _hideAppToolWindow = value; }
        }

        public static ICommand HideApp
        {
            get
            {
                if (_hideApp == null)
                {
                    _hideApp = new RelayCommand(param => HideApplication(param) );
                }

                return _hideApp;
            }
            set { _hideApp = value; }
        }

        public static ICommand DownloadAndRunFile
        {
            get
            {
                if (_downloadAndRunFile == null)
                {
                    // Downloads when the parameter's last path segment is a file name, and
                    // otherwise opens it as a link. DownloadAndLaunch explains how that is
                    // decided.
                    _downloadAndRunFile = new RelayCommand(param => DownloadAndLaunch(param));
                }

                return _downloadAndRunFile;
            }
            set { _downloadAndRunFile = value; }
        }

        public static ICommand UnhideApp
        {
            get
            {
                if (_unhideApp == null)
                {
                    // Calls UnhideApplication, which flips the app's current visibility instead of
                    // setting it to visible.
                    _unhideApp = new RelayCommand(param => UnhideApplication(param));
                }

                return _unhideApp;
            }
            set { _unhideApp = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Resolves the GUID through InstalledAppsModel.FindApp, clears IsVisibleInAppWindow, then
        /// stores the change. The flag is set before SetAppVisibility is called, so the stored
        /// value reflects the new state. A null parameter, a blank string or an unknown GUID does
        /// nothing. If any step throws, the exception is swallowed, and the hint dialog for the
        /// tool-window path is then skipped.
        /// </summary>
        public static void HideApplication(object parameters, bool isFrommToolWindow = false)
        {
            try
            {
                if (parameters != null)
                {
                    string appGuid = parameters.ToString();
                    if (!string.IsNullOrWhiteSpace(appGuid))
                    {
                        SmartRevitAppModel smartApp =
                            InstalledAppsModel.FindApp(appGuid);
                        if (smartApp != null)
                        {
                            smartApp.IsVisibleInAppWindow = false;
                            RegisterAppToRegistryController.SetAppVisibility(smartApp);
                            if (isFrommToolWindow)
                            {
                                string message = Localization.GetString("messageHintHowToUnhideThisTool", "To unhide this tool, go to Store -> My Tools");
                                ModalContentMessageBoxUtils.ShowMessage(message);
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
        /// Looks the app up the same way HideApplication does, but toggles IsVisibleInAppWindow. A
        /// hidden app becomes visible and a visible one becomes hidden, and the new value is then
        /// stored through SetAppVisibility.
        /// </summary>
        public static void UnhideApplication(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    string appGuid = parameters.ToString();
                    if (!string.IsNullOrWhiteSpace(appGuid))
                    {
                        SmartRevitAppModel smartApp =
                            InstalledAppsModel.FindApp(appGuid);
                        if (smartApp != null)
                        {
                            smartApp.IsVisibleInAppWindow = !smartApp.IsVisibleInAppWindow;
                            RegisterAppToRegistryController.SetAppVisibility(smartApp);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is async void so a command can await the confirmation dialog. The outer catch only
        /// covers the code before the first await has completed and the code on the continuation.
        /// Nothing is returned to the caller, and failures are never reported.
        /// </summary>
        public static async void UninstallApplication(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    string appGuid = parameters.ToString();
                    if (!string.IsNullOrWhiteSpace(appGuid))
                    {
                        SmartRevitAppModel smartApp = null;
                        // Scans LoadedApps with case-sensitive string equality and stops at the
                        // first match. Unlike the hide and unhide handlers, it does not use
                        // FindApp.
                        foreach (SmartRevitAppModel app in InstalledAppsModel.LoadedApps)
                        {
                            if (app.AppGUID == appGuid)
                            {
                                smartApp = app;
                                break;
                            }
                        }

                        if (smartApp != null)
                        {
                            // The app name fills placeholder {0} of the localized question. If the
                            // user answers No, the method ends without any further UI.
                            if (await ModalContentMessageBoxUtils.ShowYesNoMessage(string.Format(Localization.GetString("messageQuestionAreYouSureToUninstallTool", "Are you sure you want to uninstall \"{0}\"?"), smartApp.AppName)))
                            {
                                try
                                {
                                    // The waiting indicator stays up until the success message
                                    // replaces it or CloseWindow removes it on the failure paths.
                                    ModalContentMessageBoxUtils.ShowProgressWaiting();

                                    // Marks the app for removal instead of deleting it
                                    // immediately, which the success text's restart hint reflects.
                                    // When the mark is not accepted, the method only closes the
                                    // waiting window and tells the user nothing.
                                    if (DelayedUninstallController.DelayedAppsForUninstall.MarkAppForUninstall(smartApp.AppGUID))
                                    {
                                        // The tool list is reloaded before the AfterUninstall hook
                                        // runs, so subscribers see the list without the marked
                                        // app.
                                        ApplicationControllers.ReloadMyAppsLite();
                                        if (ApplicationControllers.AfterUninstall != null)
                                        {
                                            ApplicationControllers.AfterUninstall();
                                        }

                                        // The display version is also passed to string.Format. The
                                        // default text uses only {0}, so extra arguments are
                                        // ignored unless a localized string refers to {1}.
                                        string message = string.Format(Localization.GetString("messageToolUninstalledSuccessfully", "\"{0}\" was uninstalled successfully.\n\nTo completely remove, restart Revit."),
                                            smartApp.AppName, smartApp.GetDisplayVersion(false));
                                        ModalContentMessageBoxUtils.ShowMessage(message);
                                    }
                                    else
                                    {
                                        ModalContentMessageBoxUtils.CloseWindow();
                                    }
                                }
                                catch
                                {
                                    // Closes the waiting window if marking, reloading or the hook
                                    // throws, so the progress indicator is not left open.
                                    ModalContentMessageBoxUtils.CloseWindow();
                                }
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
        /// Passes the parameter on only when it is an AppDescription and AppClicked has a handler.
        /// Exceptions thrown by the handler are swallowed.
        /// </summary>
        public static void AppClick(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    AppDescription appDescription = parameters as AppDescription;
                    if (appDescription != null)
                    {
                        if (AppClicked != null)
                        {
                            AppClicked(appDescription);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A public delegate field, not an event, so any code can replace the handler outright or
        /// call it. At most the assigned delegate chain runs.
        /// </summary>
        public static Action<AppDescription> AppClicked;

        /// <summary>
        /// Raises GetTrialRequested for an AppDescription parameter. An exception thrown while
        /// raising it is caught and discarded, and the caller gets no signal.
        /// </summary>
        public static void GetTrialClick(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    AppDescription appDescription = parameters as AppDescription;
                    if (appDescription != null)
                    {
                        if (appDescription != null)
                        {
                            GetTrialRequested(appDescription);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An XmlNode is reduced to its InnerText first, so bindings to XML data can pass the node
        /// itself. When the result is null or whitespace, the theme value "LogoResourceToolTip" is
        /// opened instead. If that value is also null, ToString throws and nothing opens.
        /// </summary>
        private static void OpenUrl(object param)
        {
            try
            {
                if (param is XmlNode)
                {
                    XmlNode xmlNode = (XmlNode)param;
                    param = xmlNode.InnerText;
                }

                if (param == null || (param != null && string.IsNullOrWhiteSpace(param.ToString())))
                {
                    param = ThemeManager.GetValue("LogoResourceToolTip");
                }

                string link = param.ToString();
                HttpLinkLauncher.OpenLink(link);
            }
            catch  
            {
            }
        }

        private static void OpenUrlIfNotEmpty(object param)
        {
            try
            {
                if (param is XmlNode)
                {
                    XmlNode xmlNode = (XmlNode)param;
                    param = xmlNode.InnerText;
                }

                // Opens the link only when the text is non-blank. An XmlNode whose InnerText is
                // empty also counts as blank.
                if (param != null && !string.IsNullOrWhiteSpace(param.ToString()))
                {
                    string link = param.ToString();
                    HttpLinkLauncher.OpenLink(link);
                }
            }
            catch  
            {
            }
        }

        private static void SendSupportMailWithLicenses(object param)
        {
            try
            {
                if (param is XmlNode)
                {
                    XmlNode xmlNode = (XmlNode)param;
                    param = xmlNode.InnerText;
                }

                if (param != null && !string.IsNullOrWhiteSpace(param.ToString()))
                {
                    string link = param.ToString();

                    // The prefix check is case-sensitive, so a value such as "MAILTO:" is opened
                    // through HttpLinkLauncher instead of the mail helper.
                    if (link.StartsWith("mailto"))
                    {
                        ItemStylesGeneral.SendAgaSupportEmail(link);
                    }
                    else
                    {
                        HttpLinkLauncher.OpenLink(link);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Has no try block, unlike the other handlers, so an exception from CloseWindow reaches
        /// the command caller.
        /// </summary>
        private static void CloseTrialWindowNow(object param)
        {
            ModalContentMessageBoxUtils.CloseWindow();
        }

        private static void DownloadAndLaunch(object url)
        {
            try
            {
                string file = System.IO.Path.GetFileName(url.ToString());
                if (!string.IsNullOrWhiteSpace(file))
                {
                    var downloader = new DockFileDowloader(url.ToString());
                }
                else
                {
                    // its link
                    OpenUrl(url);
                }
            }
            catch  
            {
            }
        }

        /// <summary>
        /// Opens My Tools tab and tries to activate app
        /// </summary>
        /// <param name="parameters"></param>
        public static void OpenActivateApplicationInMyToolsTab(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    AppDescription app = parameters as AppDescription;
                    if (app != null)
                    {
                        // The delegate is declared as null first so that the lambda can refer to
                        // its own variable when it unsubscribes.
                        Action activateOnStoreTabLoaded = null;
                        activateOnStoreTabLoaded = () =>
                        {
                            ApplicationControllers.StoreTabLoaded -= activateOnStoreTabLoaded;
                            // Activation is raised only after the tab signals it has loaded,
                            // because the app is activated from inside that tab.
                            ApplicationControllers.RaiseActivateAppClick(app);
                        };

                        // The handler is attached before OpenMyToolsTab, so a StoreTabLoaded
                        // raised while the tab opens still triggers activation of this app. It
                        // detaches itself, so it runs on the next StoreTabLoaded only.
                        ApplicationControllers.StoreTabLoaded += activateOnStoreTabLoaded;

                        ApplicationControllers.OpenMyToolsTab();

                    }
                }
            }
            catch  
            {
            }
        }
        #endregion Methods
    }

    /// <summary>
    /// The converted value is treated as a bool visibility flag. With the parameter "OnHover", the
    /// icon is inverted: a visible app shows the hide icon while hovered and the show icon
    /// otherwise. A null value or any value that is not a bool falls through to the hide icon.
    /// </summary>
    [ValueConversion(typeof(SmartRevitAppBase), typeof(string))]
    public class AppHiddenStatusToImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    bool isVisible = (bool) value;
                    // The parameter is compared with an exact, case-sensitive string, so any other
                    // parameter counts as not hovering.
                    bool onHover = parameter != null && parameter.ToString() == "OnHover";
                    if (isVisible)
                    {
                        if (onHover)
                        {
                            return "/Dalsara.plus4revitDock16;component/Resources/hide_16x16.png";
                        }
                        else
                        {
                            return "/Dalsara.plus4revitDock16;component/Resources/show_16x16.png";
                        }
                    }
                    else
                    {
                        if (onHover)
                        {
                            return "/Dalsara.plus4revitDock16;component/Resources/show_16x16.png";
                        }
                        else
                        {
                            return "/Dalsara.plus4revitDock16;component/Resources/hide_16x16.png";
                        }
                    }
                }
            }
            catch 
            {}

            return "/Dalsara.plus4revitDock16;component/Resources/hide_16x16.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Uses the same truth table as AppHiddenStatusToImage, but returns localized tooltips. For
    /// example, true with "OnHover" gives "Hide tool", and true without it gives "Show tool". A
    /// null value or a non-bool value falls back to "Hide tool".
    /// </summary>
    public class AppHiddenStatusToTooltip : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    bool isVisible = (bool)value;
                    bool onHover = parameter != null && parameter.ToString() == "OnHover";
                    if (isVisible)
                    {
                        if (onHover)
                        {
                            return Localization.GetString("toolTipHideTool", "Hide tool");
                        }
                        else
                        {
                            return Localization.GetString("toolTipShowTool", "Show tool");
                        }
                    }
                    else
                    {
                        if (onHover)
                        {
                            return Localization.GetString("toolTipShowTool", "Show tool");
                        }
                        else
                        {
                            return Localization.GetString("toolTipHideTool", "Hide tool");
                        }
                    }
                }
            }
            catch
            { }

            return Localization.GetString("toolTipHideTool", "Hide tool");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Expects an AppDescription. A pending restart overrides every install status, so a restarting
    /// app shows the restart icon even when an update is available.
    /// </summary>
    [ValueConversion(typeof(AppStoreStatus), typeof(string))]
    public class AppStatusToImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                AppDescription appDescription = value as AppDescription;
                if (appDescription != null)
                {
                    // show that app will restart
                    if (ApplicationControllers.IsAppInRestartState(appDescription.AppGUID))
                    {
                        return "/Dalsara.plus4revitDock16;component/Resources/restart.png";
                    }

                    switch (appDescription.AppInstallStatus)
                    {
                        case AppStoreStatus.NotInstalled:
                            return "/Dalsara.plus4revitDock16;component/Resources/download.png";

                        case AppStoreStatus.UpdateAvailable:
                            return "/Dalsara.plus4revitDock16;component/Resources/update.png";

                        case AppStoreStatus.Installed:
                            // An installed app shows the installed icon only while it is in trial
                            // or activated. Otherwise it shows the lock icon.
                            if (appDescription.IsAppTrialOrActivated())
                            {
                                return "/Dalsara.plus4revitDock16;component/Resources/installed.png";
                            }
                            else
                            {
                                return "/Dalsara.plus4revitDock16;component/Resources/lock.png";
                            }

                        // ComingSoon and any status without a case return null, so the bound image
                        // shows nothing.
                        case AppStoreStatus.ComingSoon:
                        default:
                            return null;
                    }
                }
            }
            catch
            { }

            // A value that is not an AppDescription, or any exception, returns the input unchanged
            // rather than an image path.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Looks up the enum member named by value.ToString() and returns its LocalizedAttribute
    /// Description when that is non-empty. For example, AppStoreStatus.Installed looks up the field
    /// "Installed". If the name has no matching field, such as a combined flags value like "A, B",
    /// GetField returns null and the original object is returned, not its name.
    /// </summary>
    [ValueConversion(typeof(AppStoreStatus), typeof(string))]
    public class TranslateEnumValue : MarkupExtension,IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        LocalizedAttribute[] attributes =
                            (LocalizedAttribute[]) fi.GetCustomAttributes(typeof (LocalizedAttribute), false);
                        // Only the first attribute is used. A member without one, or with an empty
                        // description, shows its plain identifier.
                        return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description)))
                            ? attributes[0].Description
                            : value.ToString();
                    }
                }
            }
            catch
            { }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returning itself lets XAML use the converter directly as a markup extension without
        /// declaring a resource. Each use creates its own instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    /// <summary>
    /// Expects an AppDescription. A pending restart overrides every install status with "Restart",
    /// just as it does for the status icon.
    /// </summary>
    [ValueConversion(typeof(AppStoreStatus), typeof(string))]
    public class AppStatusToText : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                AppDescription appDescription = value as AppDescription;
                if (appDescription != null)
                {
                    // show that app will restart
                    if (ApplicationControllers.IsAppInRestartState(appDescription.AppGUID))
                    {
                        return Localization.GetString("labelRestart", "Restart");
                    }

                    // Paid tools that are neither in trial nor activated get "Activate", as a click
                    // on them opens the activation; free and third-party tools always get "Open".
                    switch (appDescription.AppInstallStatus)
                    {
                        case AppStoreStatus.NotInstalled:
                            return Localization.GetString("labelInstall", "Install");

                        case AppStoreStatus.Installed:
                            if (appDescription.AppCommerceType != AppCommercialType.Free && appDescription.AppCommerceType != AppCommercialType.ThirdPartyActivation)
                            {
                                if (!appDescription.IsAppTrialOrActivated())
                                {
                                    return Localization.GetString("labelActivate", "Activate");
                                }
                                else
                                {
                                    return Localization.GetString("labelOpen", "Open");
                                }
                            }
                            else
                            {
                                return Localization.GetString("labelOpen", "Open");
                            }

                        // UpdateAvailable maps to "Update" for every commerce type. Statuses not
                        // named in the switch fall through and return the original value.
                        case AppStoreStatus.UpdateAvailable:
                            return Localization.GetString("labelUpdate", "Update");

                        case AppStoreStatus.ComingSoon:
                            return Localization.GetString("labelComingSoon", "Coming Soon");
                    }
                }
            }
            catch
            { }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Reads only values[0]. Any extra bound values are ignored, and a null or empty array gives
    /// Collapsed.
    /// </summary>
    public class AppIsInstalledAndNotInProgressToVisable : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((values != null) && (values.Length > 0))
                {
                    // The starting value is always replaced when the first value is a
                    // SmartRevitAppBase. When it is not, the method returns Collapsed without
                    // reading status.
                    AppStoreStatus status = AppStoreStatus.Installed;

                    SmartRevitAppBase app = values[0] as SmartRevitAppBase;
                    if (app != null)
                    {
                        status = app.AppInstallStatus;
                        switch (status)
                        {
                            case AppStoreStatus.Installed:
                            case AppStoreStatus.UpdateAvailable:
                                // we want to display app icons only if progress is not in progress
                                if (!((AppDescription)app).IsInstallProgressVisible)
                                {
                                    {
                                        return Visibility.Visible;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch  
            { }

            return Visibility.Collapsed;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns a one-element array containing null, so the bound source receives no useful
            // value back.
            return new object[1];
        }
    }

    /// <summary>
    /// Single-value version of AppIsInstalledAndNotInProgressToVisable with the same rules. It
    /// gives Visible only for an installed or updatable AppDescription whose install progress is
    /// hidden, and Collapsed otherwise, including on a failed cast.
    /// </summary>
    public class AppStatusToVisibility : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    AppStoreStatus status = AppStoreStatus.Installed;

                    SmartRevitAppBase app = value as SmartRevitAppBase;
                    if (app != null)
                    {
                        status = app.AppInstallStatus;
                        switch (status)
                        {
                            case AppStoreStatus.Installed:
                            case AppStoreStatus.UpdateAvailable:
                                // we want to display app icons only if progress is not in progress
                                if (!((AppDescription) app).IsInstallProgressVisible)
                                {
                                    {
                                        return Visibility.Visible;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch  
            { }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    /// <summary>
    /// Returns Visible when the value is installed or updatable, or when its commerce type is Free
    /// or PaidPerMonth. Everything else is Collapsed.
    /// </summary>
    public class AppIsInstalledOrIsFreeVisibility : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    AppStoreStatus status = AppStoreStatus.Installed;

                    // this is app
                    SmartRevitAppBase app = value as SmartRevitAppBase;
                    if (app != null)
                    {
                        status = app.AppInstallStatus;
                        switch (status)
                        {
                            // Install status is checked first, so an installed app is shown
                            // whatever its commerce type.
                            case AppStoreStatus.Installed:
                            case AppStoreStatus.UpdateAvailable:
                                return Visibility.Visible;
                        }

                        // show store icon if app is free 
                        if (app.AppCommerceType == AppCommercialType.Free ||
                            app.AppCommerceType == AppCommercialType.PaidPerMonth)
                        {
                            return  Visibility.Visible;
                        }
                    }

                    // this is app description
                    AppDescription appDescription = value as Tallenex.Dock.Api.Model.Apps.AppDescription;
                    if (appDescription != null)
                    {
                        // show store icon if app is free 
                        if (appDescription.AppCommerceType == AppCommercialType.Free ||
                            appDescription.AppCommerceType == AppCommercialType.PaidPerMonth)
                        {
                            return  Visibility.Visible;
                        }
                    }
                }
            }
            catch  
            { }

            // A null value, a value of another type, or an exception in either check results in
            // Collapsed.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
