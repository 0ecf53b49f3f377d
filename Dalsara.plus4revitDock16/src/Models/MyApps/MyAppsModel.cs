/*
 * Builds the list of apps shown to the user by merging the locally installed apps with the app
 * store catalogue. ReLoadMyApps refreshes the installed apps and starts with an empty collection,
 * then LoadMyApps fills it. Installed apps are added first, each getting its activation status and
 * metadata from the matching store entry. Store apps are then added, or, if already listed by
 * GUID, their statuses and URLs are copied onto the listed entry. AppSource is created during
 * loading, and the store queries return null until it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using Tallenex.Dock.Api.Model.Apps;
using Ac.Gui.Forms;
using Ac.Mui;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Models.Activation;
using Dalsara.plus4revitDock16.Models.AppStore;
using Dalsara.plus4revitDock16.Views.Themes;
using Dalsara.plus4revitDock16.Views.WPF;

namespace Dalsara.plus4revitDock16.Models.MyApps
{
    /// <summary>
    /// The AppSource, AppUpdateCount and MyApps setters raise PropertyChanged so bound views
    /// refresh, while the AppStoreFilter setter does not.
    /// </summary>
    public class MyAppsModel : INotifyPropertyChanged
    {
        private AppStoreFilterModel appStoreFilter = new AppStoreFilterModel();
        private ObservableCollectionWithItemChangeEvent<AppDescription> myApps = new ObservableCollectionWithItemChangeEvent<AppDescription>();
        private AppStoreSource appSource;
        /// <summary>
        /// Short names of apps that SetOnlyCommerceIfSpecific forces to OnlyCommercial whatever the
        /// store says. Matching is exact and case-sensitive, so "fabwindow" is not matched.
        /// </summary>
        private readonly List<string> _specificAppsWithoutTrial = new List<string> { "FABWindow" };
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// XmlIgnore keeps the filter out of XML serialization of this model, while the other
        /// public properties carry no such attribute.
        /// </summary>
        [XmlIgnore]
        public AppStoreFilterModel AppStoreFilter
        {
            get
            {
                return this.appStoreFilter;
            }
            set
            {
                this.appStoreFilter = value;
            }
        }

        public AppStoreSource AppSource
        {
            get { return appSource; }
            set
            {
                appSource = value;
                this.OnPropertyChanged("AppSource");
            }
        }

        private int appUpdateCount;
        public int AppUpdateCount
        {
            get { return appUpdateCount; }
            set
            {
                appUpdateCount = value;
                this.OnPropertyChanged("AppUpdateCount");
            }
        }

        public ObservableCollectionWithItemChangeEvent<AppDescription> MyApps
        {
            get { return myApps; }
            set
            {
                // ReLoadMyApps assigns null and then a new collection, so listeners get two
                // notifications and briefly see a null list.
                myApps = value;
                this.OnPropertyChanged("MyApps");
            }
        }

        public MyAppsModel()
        {
            AppStoreFilter = new AppStoreFilterModel();
        }

        /// <summary>
        /// FillAppActivationStatus queries the same licence singleton. Read errors are shown to the
        /// user instead of being thrown to the caller.
        /// </summary>
        public void ReadLicences()
        {
            try
            {
                ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Show(ex);
            }
        }

        /// <summary>
        /// Relies on MyApps being an empty collection, which ReLoadMyApps supplies. On a filled
        /// list, FindApp still prevents a second entry with the same GUID.
        /// </summary>
        private void LoadMyApps()
        {
            ApplicationControllers.ErrorMessageOnConnection = "";
            // If the source gives no store apps, shopApps is null and both store-dependent steps
            // are skipped, so only installed apps are listed.
            AppSource = AppStoreSource.CreateDefaultAndInit();
            var shopApps = GetAvailableShopApps();
            string vendor = ThemeManager.GetValue("Vendor");
            foreach (SmartRevitAppModel app in InstalledAppsModel.LoadedApps)
            {
                if (app != null)
                {
                    // Installed apps start as Installed. They can only become UpdateAvailable when the
                    // store loop below copies the status from the matching store entry.
                    app.AppInstallStatus = AppStoreStatus.Installed;
                    FillAppActivationStatus(app);
                    // When two installed apps share a GUID, only the first is listed, but the
                    // later one is still updated from the store below.
                    if (FindApp(app.AppGUID) == null)
                    {
                        this.MyApps.Add(app);
                    }

                    if (shopApps != null)
                    {
                        UpdateInstalledAppFromShop(shopApps, app, vendor);
                    }
                    // Must run after UpdateInstalledAppFromShop, which overwrites OnlyCommercial with
                    // the store value.
                    SetOnlyCommerceIfSpecific(app);
                }
            }

            if (shopApps != null)
            {
                foreach (var appInStore in shopApps.Apps)
                {
                    // OnlyCommercial is forced before activation and install status are filled, so
                    // both of those see the forced value.
                    SetOnlyCommerceIfSpecific(appInStore);
                    FillAppActivationStatus(appInStore);
                    FillAppInstallStatus(appInStore);

                    // For a GUID already listed from the installed apps, the store status computed
                    // by FillAppInstallStatus replaces the plain Installed set earlier.
                    if (FindApp(appInStore.AppGUID) == null)
                    {
                        this.MyApps.Add(appInStore);
                    }
                    else
                    {
                        // An exception stops the remaining copies for this app and is swallowed,
                        // so the loop goes on with the next store app.
                        try
                        {
                            var existing = FindApp(appInStore.AppGUID);
                            existing.ActivationStatus = appInStore.ActivationStatus;
                            existing.AppInstallStatus = appInStore.AppInstallStatus;
                            existing.AppCommerceType = appInStore.AppCommerceType;
                            existing.IconUrl = appInStore.IconUrl;
                            // Unlike the AGA-only link copying in UpdateInstalledAppFromShop,
                            // these URLs are copied for every vendor, even when the store value is
                            // empty.
                            existing.InstallerUrl = appInStore.InstallerUrl;
                            existing.WhatsNewUrl = appInStore.WhatsNewUrl;
                            existing.BuyAppUrl = appInStore.BuyAppUrl;
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // For example, 5 listed apps with 2 marked UpdateAvailable gives 2.
            AppUpdateCount = myApps == null ? 0 : myApps.Count(x => x.AppInstallStatus == AppStoreStatus.UpdateAvailable);
        }

        private void SetOnlyCommerceIfSpecific(AppDescription app)
        {
            try
            {
                if (_specificAppsWithoutTrial.Any(x => app.AppShortName == x))
                {
                    app.OnlyCommercial = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Installed apps are typed SmartRevitAppModel in the loop, so overload resolution picks
        /// this overload for them and the AppDescription one for store apps.
        /// </summary>
        private void SetOnlyCommerceIfSpecific(SmartRevitAppModel app)
        {
            try
            {
                if (_specificAppsWithoutTrial.Any(x => app.AppShortName == x))
                {
                    app.OnlyCommercial = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An installed app with a blank GUID, or with no matching store entry, is left untouched.
        /// </summary>
        private void UpdateInstalledAppFromShop(AvailableApps shopApps, SmartRevitAppModel installedApp, string vendor)
        {
            if (shopApps != null && installedApp != null && !string.IsNullOrWhiteSpace(installedApp.AppGUID))
            {
                var appInShop = shopApps.FindApp(installedApp.AppGUID);
                if (appInShop != null)
                {
                    if (!string.IsNullOrWhiteSpace(appInShop.HelpUrl) && appInShop.HelpUrl != installedApp.HelpUrl)
                    {
                        //We can do it because the Shop Apps file is the master
                        installedApp.HelpUrl = appInShop.HelpUrl;
                    }

                    // These four fields are copied unconditionally, so an empty store value
                    // overwrites the local one, unlike the guarded URL copies.
                    installedApp.OnlyCommercial = appInShop.OnlyCommercial;
                    installedApp.Description = appInShop.Description;
                    installedApp.ToolGroup = appInShop.ToolGroup;
                    installedApp.AppCommerceType = appInShop.AppCommerceType;
                    // Check if the vendor file is AGA. If yes update the links for installed apps from the shop
                    if (vendor == "AGA")
                    {
                        // Each link is replaced only when the store value is non-blank and
                        // differs, so a blank store link keeps the local one.
                        if (!string.IsNullOrWhiteSpace(appInShop.AboutProductUrl) && appInShop.AboutProductUrl != installedApp.AboutProductUrl)
                        {
                            installedApp.AboutProductUrl = appInShop.AboutProductUrl;
                        }

                        if (!string.IsNullOrWhiteSpace(appInShop.BuyAppUrl) && appInShop.BuyAppUrl != installedApp.BuyAppUrl)
                        {
                            installedApp.BuyAppUrl = appInShop.BuyAppUrl;
                        }

                        if (!string.IsNullOrWhiteSpace(appInShop.WhatsNewUrl) && appInShop.WhatsNewUrl != installedApp.WhatsNewUrl)
                        {
                            installedApp.WhatsNewUrl = appInShop.WhatsNewUrl;
                        }

                        if (!string.IsNullOrWhiteSpace(appInShop.InstallerUrl) && appInShop.InstallerUrl != installedApp.InstallerUrl)
                        {
                            installedApp.InstallerUrl = appInShop.InstallerUrl;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the store icon into the temporary folder once and points IconLocation at that
        /// file. Any failure leaves IconLocation unchanged.
        /// </summary>
        public void UpdateIconLocationTemp(AppDescription existing, AppDescription appInStore)
        {
            try
            {
                SmartRevitAppModel smartRevitApp = existing as SmartRevitAppModel;
                if (smartRevitApp != null)
                {
                    string cachedIconPath = ApplicationControllers.GetTemporaryPath() + Path.GetFileName(appInStore.IconUrl);
                    var currentIconLocation = smartRevitApp.IconLocation;
                    if (!File.Exists(cachedIconPath))
                    {
                        using (WebClient webClient = new WebClient())
                        {
                            try
                            {
                                // GetProxy returns the destination itself when the proxy is
                                // bypassed, so a custom proxy with the default network credentials
                                // is used only when a different proxy address comes back.
                                if (Start.UseDefaultProxy && !Object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(appInStore.IconUrl)), new Uri(appInStore.IconUrl))) // Use System proxy - needed for coorporate environment
                                {
                                    Uri proxyURI = WebRequest.DefaultWebProxy.GetProxy(new Uri(appInStore.IconUrl));

                                    WebProxy proxy = new WebProxy(proxyURI, false);
                                    proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

                                    webClient.Proxy = proxy;
                                }
                            }
                            catch { }

                            webClient.DownloadFile(appInStore.IconUrl, cachedIconPath);
                        }
                    }

                    if (File.Exists(cachedIconPath))
                    {
                        smartRevitApp.IconLocation = cachedIconPath;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns the first entry with exactly equal GUID, or null. MyApps must not be null here.
        /// </summary>
        public AppDescription FindApp(string appGuid)
        {
            var existing = this.MyApps.FirstOrDefault(x => x.AppGUID == appGuid);
            return existing;
        }

        /// <summary>
        /// Store apps that are not installed keep whatever install status they already carry.
        /// </summary>
        private void FillAppInstallStatus(AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    var installedApp = InstalledAppsModel.FindApp(app.AppGUID);
                    if (installedApp != null)
                    {
                        app.AppInstallStatus = AppStoreStatus.Installed;
                        // Versions are only compared for the Notify and Auto update settings.
                        // Otherwise an installed app stays Installed even when the store has a
                        // newer one.
                        if (SettingsModel.User.UpdateActionSetting == UpdateAction.Notify || SettingsModel.User.UpdateActionSetting == UpdateAction.Auto)
                        {
                            Version installVersion;
                            Version shopVersion;

                            // Comparison is numeric per part, so installed "1.2.0" against store
                            // "1.10.0" gives UpdateAvailable. If either version does not parse, the
                            // status stays Installed.
                            if (Version.TryParse(installedApp.Version, out installVersion) && Version.TryParse(app.Version, out shopVersion))
                            {
                                // Comparing versions
                                if (installVersion.CompareTo(shopVersion) < 0)
                                {
                                    app.AppInstallStatus = AppStoreStatus.UpdateAvailable;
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
        /// On any failure the previous ActivationStatus stays in place.
        /// </summary>
        private void FillAppActivationStatus(AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    app.ActivationStatus = ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(app);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Installed apps are reloaded first so that InstalledAppsModel.LoadedApps is current when
        /// LoadMyApps reads it.
        /// </summary>
        public void ReLoadMyApps()
        {
            AppsController.ReloadInstalledApps();
            this.MyApps = null;
            this.MyApps = new ObservableCollectionWithItemChangeEvent<AppDescription>();
            LoadMyApps();
        }

        protected void OnPropertyChanged(string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public AvailableApps GetAvailableShopApps()
        {
            if (AppSource != null)
            {
                return AppSource.GetAvailableApps();
            }
            return null;
        }

        /// <summary>
        /// Returns null until LoadMyApps has created AppSource, and asks for the dock matching the
        /// running Revit version.
        /// </summary>
        public Dock GetLattestDockFromShop()
        {
            if (AppSource != null)
            {
                return AppSource.GetLattestDock(ApplicationControllers.CurrentRevitVersion);
            }
            return null;
        }

        /// <summary>
        /// Maps each feature to the name of the store app that provides it, keeping order and
        /// length. For ["A", "B"] where only A belongs to app "Alpha", the result is ["Alpha",
        /// "B"].
        /// </summary>
        public List<string> GetAppNamesFromShopByFeatures(List<string> features)
        {
            // Queries the shared ApplicationControllers.MyApps instance, not this one, so the
            // result depends on that model's AppSource.
            var shopApps = ApplicationControllers.MyApps.GetAvailableShopApps();
            if (shopApps != null)
            {
                var result = new List<string>();
                foreach (var feature in features)
                {
                    var app = shopApps.FindAppByFeatureName(feature);
                    if (app != null)
                    {
                        result.Add(app.AppName);
                    }
                    else
                    {
                        result.Add(feature);
                    }
                }
                return result;
            }

            // Without store data the caller's own list instance is returned unchanged.
            return features;
        }
    }
}
