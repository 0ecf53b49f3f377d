/*
 * Models an app catalogue entry. Enums cover commercial type, activation, grouping and store
 * state, and a helper maps groups to display text. AppDescription holds an app's metadata and UI
 * state. It raises PropertyChanged for install progress, activation, store status and version, so
 * a bound view refreshes derived values such as IsInstallProgressVisible and DisplayVersion.
 * Members marked XmlIgnore are not restored from XML and keep their defaults after deserializing.
 * Pack adds a list of strings and is registered through XmlInclude so it serializes through
 * AppDescription references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Tallenex.Dock.Api.Model.Apps
{
    public enum AppCommercialType
    {
        Free,
        Commercial,
        CommercialWithActivation,
        ThirdPartyActivation,
        PaidPerMonth
    }
    public enum AppActivationStatus
    {
        Activated,
        NonActivated,
        Trial,
        NetworkLicence
    }

    public enum ToolGroup
    {
        BimSolution,
        Tool,
        Pack,
        ThirdParty,
        Trial,
        AwaitingActivation
    }

    public enum AppStoreStatus
    {
        AvailableInAppStore,
        InstalledOnPcLattest,
        InstaledOnPcNeedsUpdate,
        ComingSoon,
        // Names the dock uses for the same states
        NotInstalled = AvailableInAppStore,
        Installed = InstalledOnPcLattest,
        UpdateAvailable = InstaledOnPcNeedsUpdate,
        /// <summary>
        /// The aliases share the underlying values of the first three members, so
        /// Installed_Update_Available and UpdateAvailable both equal InstaledOnPcNeedsUpdate and
        /// compare equal to it.
        /// </summary>
        Installed_Update_Available = InstaledOnPcNeedsUpdate
    }

    public static class ToolGroupUtilsAPI
    {
        

        /// <summary>
        /// Maps each group to its label; any value not listed, such as an out-of-range cast
        /// integer, falls back to "Tool".
        /// </summary>
        public static string GetDisplayNameSingle(ToolGroup group)
        {
            switch (group)
            {
                case ToolGroup.BimSolution:
                    return "BIM Solution";
                case ToolGroup.Tool:
                    return "Tool";
                case ToolGroup.Pack:
                    return "BIM Tool Pack";
                case ToolGroup.ThirdParty:
                    return "3rd Party";
                case ToolGroup.Trial:
                    return "Trial";
                case ToolGroup.AwaitingActivation:
                    return "Not Activated";
                default:
                    return "Tool";
            }
        }
    }

    
    /// <summary>
    /// Lets XmlSerializer write and read Pack instances wherever an AppDescription is expected,
    /// such as in a list of descriptions.
    /// </summary>
    [XmlInclude(typeof(Pack))]
    public class AppDescription : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds any object alongside the description; because it is marked XmlIgnore, it is
        /// neither written nor restored by XML serialization.
        /// </summary>
        private object state;

        [XmlIgnore]
        public object State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Starts as an empty list so tags can be added without a null check; the setter swaps the
        /// whole list reference.
        /// </summary>
        private List<string> tags=new List<string>();

        public List<string> Tags
        {
            get { return tags; }
            set { tags = value; }
        }


        private string iconUrl;

        public string IconUrl
        {
            get { return iconUrl; }
            set { iconUrl = value; }
        }

        private int instalProgress;


        public int InstalProgress
        {
            get { return instalProgress; }

            // Raises both names because IsInstallProgressVisible is computed from this field and
            // has no setter to raise its own notification.
            set { instalProgress = value; OnPropertyChanged("InstalProgress"); OnPropertyChanged("IsInstallProgressVisible"); }
        }

        public bool IsInstallProgressVisible
        {
            get
            {
                // Only 0 and 100 hide progress; any other value, including negatives or numbers
                // above 100, reports it as visible.
                if (instalProgress == 0 || instalProgress == 100)
                { 
                    return false;
                }

                return true;
            }
        }
 
        public bool _onlyCommercial=false;

        public bool OnlyCommercial
        {
            get
            {
                return _onlyCommercial;
            }
            set { _onlyCommercial = value; }
        }

        /// <summary>
        /// Each new instance gets a fresh GUID; deserializing, the AppGUID setter or
        /// SmartRevitAppBase's field copy overwrites it.
        /// </summary>
        private string appGUID = Guid.NewGuid().ToString();

        [XmlIgnore]
        public string InstallTempFilePath { get; set; }
        [XmlIgnore]
        public string InstallPathFinal { get; set; }

        private string appShortName;
        private ToolGroup toolGroup=ToolGroup.Tool;
        private int toolPriorityInGroup = 1;
        private string description = "";
        private AppActivationStatus activationStatus = AppActivationStatus.NonActivated;
        private AppCommercialType appCommerceType = AppCommercialType.Commercial;

        public AppCommercialType AppCommerceType
        {
            get { return appCommerceType; }
            set { appCommerceType = value; }
        }
        private string aboutProductUrl;
        private string buyAppUrl;
        private string helpUrl;
        private string installerUrl;
        private string whatsNewUrl;

        private string icStatus;
        private string _revitRibbon;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public int ToolPriorityInGroup
        {
            get
            {
                return toolPriorityInGroup;
            }
            set { toolPriorityInGroup = value; }
        }


        public ToolGroup ToolGroup
        {
            get { return toolGroup; }
            set { toolGroup = value; }
        }

        [XmlIgnore]
        public ToolGroup ToolGroupForMyTools
        {
            get
            {
                
                    try
                    {


                        // Trial and NonActivated apps are regrouped as Trial and
                        // AwaitingActivation; Activated and NetworkLicence apps fall through to
                        // their stored ToolGroup.
                        if (this.ActivationStatus == AppActivationStatus.Trial)
                        {
                            return ToolGroup.Trial;
                        }
                        else if (this.ActivationStatus == AppActivationStatus.NonActivated)
                        {
                            return ToolGroup.AwaitingActivation;
                        }
                    }
                    catch
                    {

                        
                    }
                    return this.ToolGroup;

                
            }
        }

       

        /// <summary>
        /// This is not serialized, so a description read from XML starts as NonActivated until this
        /// is set; the setter notifies bound views.
        /// </summary>
        [XmlIgnore]
        public AppActivationStatus ActivationStatus
        {
            get { return activationStatus; }
            set { activationStatus = value; OnPropertyChanged("ActivationStatus"); }
        }

        private AppStoreStatus appInstallStatus=AppStoreStatus.AvailableInAppStore;
        /// <summary>
        /// Also not serialized; a deserialized description starts as AvailableInAppStore, which
        /// makes CanBeInstalled return true.
        /// </summary>
        [XmlIgnore]
        public AppStoreStatus AppInstallStatus
        {
            get { return appInstallStatus; }
            set { appInstallStatus = value; OnPropertyChanged("AppInstallStatus"); }
        }

        public string AboutProductUrl
        {
            get { return aboutProductUrl; }
            set { aboutProductUrl = value; }
        }

        public string InstallerUrl
        {
            get { return installerUrl; }
            set { installerUrl = value; }
        }

        public string BuyAppUrl
        {
            get { return buyAppUrl; }
            set { buyAppUrl = value; }
        }

        public string WhatsNewUrl
        {
            get { return whatsNewUrl; }
            set { whatsNewUrl = value; }
        }

        public string HelpUrl
        {
            get { return helpUrl; }
            set { helpUrl = value; }
        }
        private string icAppName;
        private string icVersion;
        private string revitVersion;


        /// <summary>
        /// Written as an XML attribute rather than a child element, as is AppGUID.
        /// </summary>
        [XmlAttribute]
        public string AppName
        {
            get { return icAppName; }
            set { icAppName = value; }
        }

        public string AppShortName
        {
            get { return appShortName; }
            set { appShortName = value; }
        }

        [XmlAttribute]
        public string AppGUID
        {
            get { return appGUID; }
            set { appGUID = value; }
        }

        public string Version
        {
            get { return icVersion; }
            // Notifies DisplayVersion rather than Version because the displayed text is derived
            // from this value.
            set { icVersion = value; OnPropertyChanged("DisplayVersion"); }
        }

        public string Status
        {
            // The getter derives text from ToolGroup, e.g. Pack gives "BIM Tool Pack"; the value
            // passed to the setter is kept in icStatus.
            get { return ToolGroupUtilsAPI.GetDisplayNameSingle(this.ToolGroup); }
            set { icStatus = value; }
        }

        public string RevitRibbon
        {
            get { return _revitRibbon; }
            set { _revitRibbon = value; }
        }

        public string RevitVersion
        {
            get { return revitVersion; }
            set { revitVersion = value; }
        }

        

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list even if a handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        [XmlIgnore]
        public string DisplayVersion
        {
            get { return GetDisplayVersion(); }
        }
        [XmlIgnore]
        public string FullDisplayVersion
        {
            get { return GetDisplayVersion(true); }
        }
        
        public AppDescription()
        {
        }

        public bool IsAppActivated()
        {
            // A network licence counts as activated here, and so also for ShowInList and
            // IsAppTrialOrActivated.
            return ActivationStatus == AppActivationStatus.Activated || 
                ActivationStatus== AppActivationStatus.NetworkLicence;
        }

        public bool IsAppTrial()
        {
            return ActivationStatus == AppActivationStatus.Trial;
        }

        public bool IsAppTrialOrActivated()
        {
            return IsAppActivated() || IsAppTrial();
        }

        public bool IsAppInstalled()
        {
            // Both the up-to-date and the needs-update states count as installed;
            // AvailableInAppStore and ComingSoon do not.
            return this.AppInstallStatus == AppStoreStatus.InstalledOnPcLattest || this.AppInstallStatus == AppStoreStatus.InstaledOnPcNeedsUpdate;

        }

        public bool CanBeInstalled()
        {
            // True for every state except the up-to-date install, so ComingSoon and
            // update-available apps also return true.
            return !(this.AppInstallStatus== AppStoreStatus.InstalledOnPcLattest);
        }


        /// <summary>
        /// Turns a dotted Version into a year-style label: "23.1.4" gives "2023.1", and with full
        /// set gives "2023.1 (Build: 2014)".
        /// </summary>
        public string GetDisplayVersion(bool full = false)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Version))
                {
                    string[] split = Version.Split('.');

                    string displayVersion = "20"+split[0] + "." + split[1];
                    if (full)
                    {
                        displayVersion = displayVersion + " (Build: 201" + split[2] + ")";
                    }

                    return displayVersion;
                }
            }
            catch { }
            // Reached for a null or blank Version, or when there are too few parts (e.g. "23"
            // throws on split[1] and is caught); returns Version unchanged.
            return Version;
        }




        

        /// <summary>
        /// When true, the app appears in lists only once ShowInList sees it activated,
        /// network-licensed or on trial.
        /// </summary>
        public bool VisibleInListsOnlyAfterActivation { get; set; }

        [XmlIgnore]
        public bool ShowInList
        {
            get
            {
                return ((!VisibleInListsOnlyAfterActivation) || (this.IsAppActivated()) || (this.ActivationStatus == AppActivationStatus.Trial));
            }
        }
    }




    /// <summary>
    /// A description that also carries a list of strings for the tools it bundles; it is serialized
    /// through AppDescription via XmlInclude.
    /// </summary>
    public class Pack : AppDescription
    {
        private List<string> toolsInPack = new List<string>();

        public Pack()
            : base()
        {

        }

        public List<string> ToolsInPack
        {
            get { return toolsInPack; }
            set { toolsInPack = value; }
        }
    }


}
