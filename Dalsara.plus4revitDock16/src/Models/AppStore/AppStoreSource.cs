/*
 * Holds the store catalog for each Revit version, as app sets and dock entries, and looks entries
 * up by Revit version string. CreateDefaultAndInit registers the activation handler, reads the
 * catalog XML named by the StoreUrl theme setting and deserializes it into an instance. When theme
 * flags ask for it, it then merges fields from a second catalog fetched over HTTP from
 * StoreListUrl. A failure in the first load becomes a localized message in
 * ApplicationControllers.ErrorMessageOnConnection and a null result. A failure in the merge shows
 * an error box instead and keeps the local list. Lookups return the first entry whose RevitVersion
 * is exactly equal, or null.
 */
using Tallenex.Dock.Api.Model.Apps;
using System;
using System.Linq;
using System.Net;
using System.Xml;
using Dalsara.plus4revitDock16.Models.Activation;
using Dalsara.plus4revitDock16.Utils;
using System.Xml.Serialization;
using Dalsara.plus4revitDock16.Views.Themes;
using Dalsara.plus4revitDock16.Views.WPF;
using System.Runtime.InteropServices;

namespace Dalsara.plus4revitDock16.Models.AppStore
{
    public class AppStoreSource
    {
        /// <summary>
        /// Both collections start empty, but the public setters accept any value, including null,
        /// which is why the lookups below check for null first.
        /// </summary>
        ObservableCollectionWithItemChangeEvent<AvailableApps> appsForRevit = new ObservableCollectionWithItemChangeEvent<AvailableApps>();
        ObservableCollectionWithItemChangeEvent<Dock> docks = new ObservableCollectionWithItemChangeEvent<Dock>();

        public AppStoreSource()
        {
        }

        public ObservableCollectionWithItemChangeEvent<Dock> Docks
        {
            get { return docks; }
            set { docks = value; }
        }

        public ObservableCollectionWithItemChangeEvent<AvailableApps> AppsForRevit
        {
            get { return appsForRevit; }
            set { appsForRevit = value; }
        }

        /// <summary>
        /// Gets available Autodesk® Revit® 20xx tools
        /// </summary>
        /// <returns></returns>
        public AvailableApps GetAvailableApps()
        {
            // The parameterless lookups pass ApplicationControllers.CurrentRevitVersion, so the
            // result follows whatever version that value holds at call time.
            return GetAvailableApps(ApplicationControllers.CurrentRevitVersion);
        }

        /// <summary>
        /// Gets available apps for specified version of Revit
        /// </summary>
        /// <param name="revitVersion"></param>
        /// <returns></returns>
        public AvailableApps GetAvailableApps(string revitVersion)
        {
            if (this.AppsForRevit != null)
            {
                // The comparison is ordinal and case-sensitive, so "2021" does not match "2021 ".
                // If two entries share a version, only the first in the collection is returned.
                return this.AppsForRevit.FirstOrDefault(x => x.RevitVersion == revitVersion);
            }
            return null;
        }

        /// <summary>
        /// Gets available Autodesk® Revit® 20xx dock
        /// </summary>
        /// <returns></returns>
        public Dock GetLattestDock()
        {
            return GetLattestDock(ApplicationControllers.CurrentRevitVersion);
        }

        /// <summary>
        /// Gets available Autodesk® Revit® dock for specified version of Revit
        /// </summary>
        /// <param name="revitVersion"></param>
        /// <returns></returns>
        public Dock GetLattestDock(string revitVersion)
        {
            if (this.Docks != null)
            {
                return this.Docks.FirstOrDefault(x => x.RevitVersion == revitVersion);
            }
            return null;
        }

        /// <summary>
        /// Returns null when loading or parsing fails. In that case ErrorMessageOnConnection holds
        /// the reason, so callers must check for null. The activation handler is registered either way.
        /// </summary>
        public static AppStoreSource CreateDefaultAndInit()
        {
            // Stays null unless deserialization succeeds, so every failure path returns null.
            AppStoreSource appSource = null;
            var storeUrl = ThemeManager.GetValue("StoreUrl");
            ActivationModel.RegisterActivationCompleatedEventHandler(ApplicationControllers.ActivationCompleted);
            try
            {
                XmlDocument document = new XmlDocument();
                // The document is fully loaded and the reader disposed before deserialization,
                // which then works from the OuterXml string rather than the open stream.
                using (XmlReader reader = XmlSerializerUtils.CreateXmlReader(storeUrl))
                {
                    document.Load(reader);
                }
                // The as cast yields null when the deserialized object is not an AppStoreSource.
                appSource = XmlSerializerUtils.DeserializeXml(document.OuterXml, typeof(AppStoreSource)) as AppStoreSource;

                // It catches its own exceptions, so a failed refresh still leaves the local list
                // usable.
                UpdateAppSourceFromStoreServer(appSource);
            }
            catch (Exception ex)
            {
                // The connection check only picks the wording of the message. It defaults to
                // false, so if the check itself throws, the no-internet wording is used.
                bool connectionAvailable = false;
                try
                {
                    // Guarded by its own try, so an exception from the native call cannot escape
                    // this catch block and replace the original error.
                    connectionAvailable = IsConnectionAvailable();
                }
                catch
                {
                }
                if (connectionAvailable == false)
                {
                    ApplicationControllers.ErrorMessageOnConnection = String.Format(Ac.Mui.Localization.GetString("messageUnexpectedConnectionErrorNoInternet", "Unexpected error occurred during connection to:\n{0},\nError message:\n{1}\n\nPlease check Your Internet connectivity."), storeUrl, ex.Message);
                }
                else
                {
                    ApplicationControllers.ErrorMessageOnConnection = String.Format(Ac.Mui.Localization.GetString("messageUnexpectedConnectionError", "Unexpected connection to:\n{0},\nerror occurred:\n{1}"), storeUrl, ex.Message);
                }
            }
            return appSource;

        }

        /// <summary>
        /// Checks connection availability by executing InternetGetConnectedState method from unmanaged code
        /// </summary>
        /// <returns></returns>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int connDescription, int ReservedValue);

        public static bool IsConnectionAvailable()
        {
            // Only the boolean result is used. The connection flags written to description are
            // discarded.
            return InternetGetConnectedState(out int description, 0);
        }
       
        private static void UpdateAppSourceFromStoreServer(AppStoreSource AppSource)
        {
            try
            {
                // Either flag turns the fetch on. The partial flag is also what selects partial
                // mode, so when both are true, partial mode wins.
                bool update = ThemeManager.GetValueBoolean("UpdateStoreXmlFromWeb");
                bool updatePartially = ThemeManager.GetValueBoolean("UpdateStoreXmlFromWebOnlyPartially");

                var vendor = ThemeManager.GetValue("Vendor");

                if (update || updatePartially)
                {
                    // Returns null on any failure, after recording a connection message. Nothing
                    // is merged then, and the local list stays as loaded.
                    var AppSourceFromServer = GetAppSourceFromServer();
                    if (AppSourceFromServer != null)
                    {
                        // Only versions that already exist locally are updated. Versions and apps
                        // that exist only on the server are never added.
                        foreach (var appsForRevitVersion in AppSource.AppsForRevit)
                        {
                            var appsForrevitVersionServer = AppSourceFromServer.AppsForRevit.FirstOrDefault(x => x.RevitVersion == appsForRevitVersion.RevitVersion);
                            if (AppSourceFromServer != null && appsForrevitVersionServer != null)
                            {

                                UpdateFromServer(appsForRevitVersion, appsForrevitVersionServer, updatePartially, vendor);

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is shown and not rethrown, so CreateDefaultAndInit still returns the
                // locally loaded instance.
                Utils.MessageBoxUtils.ShowErrorMessage(String.Format(Ac.Mui.Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Copies server fields onto matching local apps, matched by AppShortName (AppName where it
        /// is not set yet; GetActivationStatus fills it later). Partial mode
        /// refreshes the installer, group and version, plus vendor-specific fields. Full mode
        /// overwrites the text and URL fields too. A blank server Version never replaces a local
        /// one.
        /// </summary>
        private static void UpdateFromServer(AvailableApps appsForRevitVersion, AvailableApps appsForrevitVersionServer, bool updateOnlyPartOfInfo, string vendor)
        {
            try
            {
                
                foreach (var app in appsForRevitVersion.Apps)
                {
                    // The key is AppShortName, or AppName when AppShortName is null. An empty
                    // string does not fall back, because ?? only replaces null. For example, a
                    // local app with AppShortName null and AppName "Tool" matches a server app
                    // with AppShortName "Tool". The first server match wins.
                    var appServer = appsForrevitVersionServer.Apps.FirstOrDefault(x => (x.AppShortName ?? x.AppName) == (app.AppShortName ?? app.AppName));
                    if (appServer != null)
                    {
                        if (updateOnlyPartOfInfo == true)
                        {
                            app.InstallerUrl = appServer.InstallerUrl;
                            app.ToolGroup = appServer.ToolGroup;
                            if (!String.IsNullOrWhiteSpace(appServer.Version))
                            {
                                app.Version = appServer.Version;
                            }

                            // For two vendor values, the description is copied only when the local
                            // one is blank. For the third, WhatsNewUrl is always overwritten. Any
                            // other vendor value adds nothing beyond the three common fields.
                            switch (vendor)
                            {
                                case "PROCAD":
                                    if (String.IsNullOrWhiteSpace(app.Description))
                                    {
                                        app.Description = appServer.Description;
                                    }
                                    break;
                                case "DALSARA":
                                    if (String.IsNullOrWhiteSpace(app.Description))
                                    {
                                        app.Description = appServer.Description;
                                    }
                                    break;
                                case "ITX":
                                    app.WhatsNewUrl = appServer.WhatsNewUrl;
                                    break;
                            }
                        }
                        else
                        {
                            // Full mode copies server values even when they are null or blank, so
                            // a missing server field clears the local one. Version is the one
                            // exception.
                            app.Description = appServer.Description;
                            app.BuyAppUrl = appServer.BuyAppUrl;

                            app.HelpUrl = appServer.HelpUrl;
                            app.IconUrl = appServer.IconUrl;
                            app.WhatsNewUrl = appServer.WhatsNewUrl;

                            app.InstallerUrl = appServer.InstallerUrl;
                            app.ToolGroup = appServer.ToolGroup;
                            app.AboutProductUrl = appServer.AboutProductUrl;
                            if (!string.IsNullOrWhiteSpace(appServer.Version))
                            {
                                app.Version = appServer.Version;
                            }
                        }
                       
                    }
                    // Runs for every local app, matched or not. An app with no installer URL is
                    // marked ComingSoon even when the server had no entry for it.
                    if (app != null && string.IsNullOrWhiteSpace(app.InstallerUrl))
                    {
                        app.AppInstallStatus = AppStoreStatus.ComingSoon;
                    }
                }


            }
            catch (Exception ex)
            {
                // An exception here stops the remaining apps of this version only. The caller's
                // loop goes on to the next version.
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Ac.Mui.Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Gets available apps information from server
        /// </summary>
        /// <returns></returns>
        internal static AppStoreSource GetAppSourceFromServer()
        {
            AppStoreSource retVal = null;
            // The built-in address is used only when the theme value is null, not when it is an
            // empty string.
            string url = ThemeManager.GetValue("StoreListUrl") ?? @"https://api.dock-store.example/v1/products/dock/list";
            try
            {
                // HttpWebRequest.GetResponse throws a WebException for error statuses, so those go
                // to the catch block rather than yielding an empty body.
                HttpWebResponse response = SendRequestAndGetResponse(url);
                var responseText = string.Empty;
                if (response != null)
                {
                    using (response)
                    using (var stream = response.GetResponseStream())
                    using (var sr = new System.IO.StreamReader(stream))
                    {
                        responseText = sr.ReadToEnd();
                        sr.Close();
                        stream.Close();
                    }
                }
                // An empty or whitespace body returns null without setting an error message.
                if (!string.IsNullOrWhiteSpace(responseText))
                {
                    retVal = XmlSerializerUtils.DeserializeXml(responseText, typeof(AppStoreSource)) as AppStoreSource;
                }
            }
            catch (Exception ex)
            {
                // This overwrites ErrorMessageOnConnection even when the first catalog load
                // succeeded.
                ApplicationControllers.ErrorMessageOnConnection = String.Format(Ac.Mui.Localization.GetString("messageUnexpectedConnectionError", "Unexpected connection to:\n{0},\nerror occurred:\n{1}"),url, ex.Message);
            }
            return retVal;
        }

        private static HttpWebResponse SendRequestAndGetResponse(string storeUrl)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(storeUrl);
            try
            {
                // A proxy is set only when Start.UseDefaultProxy is on. It uses the system default
                // proxy address for this URL, with the current user's default network credentials.
                if (Start.UseDefaultProxy)
                {
                    if (!object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(storeUrl)), storeUrl))
                    {
                        Uri proxyURI = WebRequest.DefaultWebProxy.GetProxy(new Uri(storeUrl));

                        WebProxy myProxy = new WebProxy(proxyURI, false);
                        myProxy.Credentials = CredentialCache.DefaultNetworkCredentials;

                        webRequest.Proxy = myProxy;
                    }
                }
            }
            catch { }
            webRequest.Method = "GET";
            // The caller owns the returned response and must dispose it, as GetAppSourceFromServer
            // does with using.
            return (HttpWebResponse)webRequest.GetResponse();
        }
    }


}
