/*
 * Works out each dock app's activation state from the licences stored on this machine and, when
 * user settings enable it, from feature names offered by a network licence distributor.
 * LicenseRepository turns valid stored licences into LicenseItemModel objects.
 * ActivatedAppsController loads these and the network feature names in its constructor and keeps
 * them in a shared instance. GetActivationStatus maps an app to a licence name, finds the best
 * matching licence through GetLicence and turns its kind into a status, and the two
 * RefreshStatusOfActivatedApps overloads apply this to whole app lists. Licences added later are
 * only seen after ReadLicences runs again.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Dock.Api;
using Tallenex.Dock.Api.Model.Apps;
using Ac.Mui;
using Sp.Agent;
using Sp.Agent.Distributor;
using Sp.Agent.Handling;
using Sp.Agent.Licensing;
using Sp.Agent.Stubbing;
using System;
using System.Collections.Generic;
using System.Linq;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.NLM;
using Dalsara.plus4revitDock16.Views.WPF;
using Sp.Agent.Local;
using Sp.Agent.Licensing.Acquiring;
using Dalsara.plus4revitDock16.Models.Activation;
using Dalsara.plus4revitDock16.Utils;

namespace Dalsara.plus4revitDock16.Models.Activation
{
    public class NetworkLicenceFeaturesExtractor
    {
        /// <summary>
        /// Filled by Acquire during Extract; a second Extract on the same object appends to it
        /// again.
        /// </summary>
        public List<string> NetworkLicences = new List<string>();

        public NetworkLicenceFeaturesExtractor()
        {
        }

        public List<string> Extract()
        {
            try
            {
                if (HasValidDistributorUrl())
                {
                    // The distributor calls Acquire with the offered feature sets. If the URL
                    // check fails or anything throws, the list comes back empty.
                    SpAgent.Distributed.Acquire(Acquire);
                }
            }
            catch
            {
            }
            return NetworkLicences;
        }

        public bool HasValidDistributorUrl()
        {
            var url       = SpAgent.Configuration.DistributorBaseUri;
            string urlStr = string.Empty;
            if (url != null)
            {
                urlStr = url.ToString();
            }

            // The connection test runs only when the URL string passes the configuration check, so
            // no Uri is built from a rejected string.
            return ConfigurationModel.IsValidDistributorUrl(urlStr) && SpAgent.Distributors.CanConnect(new Uri(urlStr));
        }

        /// <summary>
        /// Records every offered feature name and returns an empty sequence. Extract hands back the
        /// gathered names, not this return value.
        /// </summary>
        public IEnumerable<string> Acquire(ISet<string>[] availableFeatures)
        {
            try
            {
                foreach (var featureSet in availableFeatures)
                {
                    this.NetworkLicences.AddRange(featureSet.ToList());
                }
            }
            catch
            { 
            }
            return new List<string>();
        }
    }

    public class ActivatedAppsController
    {
        /// <summary>
        /// ReadLicences materializes this list once, so the deferred licence query is not rerun on
        /// each lookup.
        /// </summary>
        List<LicenseItemModel> Licences;
        static ActivatedAppsController _validLicencesSingleton;

        List<string> NetworkLicences = new List<string>();
        public ActivatedAppsController()
        {
            ReadLicences();
        }

        /// <summary>
        /// Replaces both lists; call it again to pick up licences activated after the shared
        /// instance was built.
        /// </summary>
        public void ReadLicences()
        {
            Licences = LicenseRepository.RetrieveAllLicenses(SpAgent.Product).ToList();
            NetworkLicences = GetNetworkFeatures();
        }

        private List<string> GetNetworkFeatures()
        {
            // With network licences turned off in settings, the distributor is not contacted and
            // only local licences count.
            if (SettingsModel.User.UseNetworkLicences)
            {
                NetworkLicenceFeaturesExtractor extractor = new NetworkLicenceFeaturesExtractor();
                return extractor.Extract();
            }
            else
            {
                return new List<string>();
            }

        }
        public AppActivationStatus GetActivationStatus(AppDescription app)
        {
            try
            {
                // A blank short name is taken from AppName, and the switch renames the apps whose
                // licence feature name differs: AppName "BIM Tree Manager", for example, becomes
                // "BIM Tree". The name is written back into the app object.
                if (app != null && string.IsNullOrWhiteSpace(app.AppShortName))
                {
                    app.AppShortName = app.AppName;
                    switch(app.AppName)
                    {
                        case "Sort&Cope":
                            app.AppShortName = "Sort & Cope";
                            break;
                        case "Quick Dimensions":
                            app.AppShortName = "Smart Dimensions";
                            break;
                        case "Cut Opening":
                            app.AppShortName = "Cut Opening Pro";
                            break;
                        case "Cut Opening (New)":
                            app.AppShortName = "Cut Opening New";
                            break;
                        case "Smart Browser Manage":
                            app.AppShortName = "Smart Browser Pro";
                            break;
                        case "BIM Tree Manager":
                            app.AppShortName = "BIM Tree";
                            break;
                        case "Truss+ M":
                            app.AppShortName = "Truss+M";
                            break;
                        case "Truss+ RT":
                            app.AppShortName = "Truss+RT";
                            break;
                    }
                }

                // This also normalizes a short name that was already set.
                if (app.AppShortName == "Sort&Cope")
                {
                    app.AppShortName = "Sort & Cope";
                }
                // Only free apps need no licence; every paid type, subscriptions too, is looked up below.
                if (app != null &&
                    (app.AppCommerceType == AppCommercialType.Free)
                    )
                {
                    return AppActivationStatus.Activated;
                }

                // Checks run in this order: a network licence wins, then any trial or
                // non-subscription licence gives Trial, and only a subscription that is not a
                // trial gives Activated. No match, a blank name or an exception gives
                // NonActivated.
                if (app != null && !string.IsNullOrWhiteSpace(app.AppShortName))
                {
                    LicenseItemModel license = GetLicence(app.AppShortName);
                    if (license != null)
                    {
                        if (license.IsNetworkLicence)
                        {
                            return AppActivationStatus.NetworkLicence;
                        }
                        else if (license.IsTrial || (!license.IsTrial && !license.IsSubscription))
                        {
                            return AppActivationStatus.Trial;
                        }
                        else
                        {
                            return AppActivationStatus.Activated;
                        }
                    }
                }
            }
            catch
            {
                //Nothing to do, but must be caught
            }
            return AppActivationStatus.NonActivated;
        }

        public static void RefreshStatusOfActivatedApps(Models.AppStore.AvailableApps apps)
        {
            try
            {
                if (apps != null)
                {
                    foreach (var app in apps.Apps)
                    {
                        // Every app is judged against the shared instance's loaded licences. An
                        // exception stops the loop and leaves the remaining apps unchanged.
                        app.ActivationStatus = ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(app);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Built on first access, which reads the local licences and may contact the distributor.
        /// </summary>
        public static ActivatedAppsController ValidLicencesSingleton
        {
            get
            {
                if (_validLicencesSingleton == null)
                {
                    _validLicencesSingleton = new ActivatedAppsController();
                }
                return _validLicencesSingleton;
            }
        }

        /// <summary>
        /// Feature names are matched against each licence's feature keys without regard to case.
        /// </summary>
        internal LicenseItemModel GetLicence(string featureName)
        {
            try
            {
                var licenses = new List<LicenseItemModel>();
                if (!string.IsNullOrWhiteSpace(featureName))
                {
                    #region Mock names that are not valid yet
                    // Three display names are mapped to the feature names they are licensed under,
                    // for example "Truss+ M" to "Truss+M".
                    if (featureName == "Truss+ M")
                    {
                        featureName = "Truss+M";
                    }
                    else if (featureName == "Truss+ RT")
                    {
                        featureName = "Truss+RT";
                    }
                    else if (featureName == "Cut Opening (New)")
                    {
                        featureName = "Cut Opening New";
                    }
                    #endregion
                    foreach (var license in Licences)
                    {
                        foreach (var feature in license.Features)
                        {
                            // A licence that lists the feature twice is added twice, which does
                            // not change the result.
                            if (feature.ToLower() == featureName.ToLower())
                            {
                                licenses.Add(license);
                            }
                        }
                    }
                }
                // At most one network entry is added, and it carries only the network flag.
                foreach (var networkLicence in NetworkLicences)
                {
                    if (networkLicence.ToLower() == featureName.ToLower())
                    {
                        LicenseItemModel networkLicenceItem = new LicenseItemModel();
                        networkLicenceItem.IsNetworkLicence = true;
                        licenses.Add(networkLicenceItem);
                        break;
                    }
                }
                if (licenses.Count > 0)
                {
                    // Local licences take priority, and the one that expires last is chosen: of
                    // two expiring in 10 and 30 days, the 30-day one wins. The network placeholder
                    // is returned only when no local licence matches.
                    var licence = licenses.FindAll(x => !x.IsNetworkLicence).OrderBy(y => y.ValidUntil).LastOrDefault();
                    if (licence == null)
                    {
                        licence = licenses.FindAll(x => x.IsNetworkLicence).FirstOrDefault();
                    }
                    return licence;
                }
            }
            catch
            {
            }
            return null;
        }

        internal LicenseItemModel GetLicenceByActivationKey(string activationKey)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(activationKey))
                {
                    // The match is exact and case-sensitive, and the first licence with that key
                    // is returned.
                    return Licences.Find(x => x.ActivationKey == activationKey);
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Does the same as the other overload, but for a UI collection.
        /// </summary>
        internal static void RefreshStatusOfActivatedApps(ObservableCollectionWithItemChangeEvent<AppDescription> observableCollectionWithItemChangeEvent)
        {
            try
            {
                if (observableCollectionWithItemChangeEvent != null)
                {
                    foreach (var app in observableCollectionWithItemChangeEvent)
                    {
                        app.ActivationStatus = ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(app);
                    }
                }
            }
            catch
            {
            }
        }
    }

    public class LicenseRepository
    {
        /// <summary>
        /// Counts only the licences reported as valid.
        /// </summary>
        public static int LicenseCount(IProductContext productContext)
        {
            return productContext.Licenses.Valid().Count();
        }

        public static IEnumerable<LicenseItemModel> RetrieveAllLicenses(IProductContext productContext)
        {
            // Select is deferred, so this query runs only when the result is enumerated.
            // Non-subscription licences get the LicenseType label "Trial", which matches how
            // GetActivationStatus treats them.
            return productContext.Licenses.Valid().Select(
                l => new LicenseItemModel
                {
                    ActivationKey = l.ActivationKey,
                    ValidUntil = l.ValidUntil,
                    IsTrial = l.IsEvaluation,
                    IsSubscription = l.Advanced.IsSubscription,
                    LicenseType = l.Advanced.IsSubscription ? "Subscription" : "Trial",
                    Features = l.Advanced.AllFeatures().Select(f => f.Key)
                });
        }

        public static IEnumerable<LicenseItemModel> RetrieveLicensesAll(IProductContext productContext)
        {
            // Unlike RetrieveAllLicenses, this includes licences that are not valid and leaves
            // LicenseType unset.
            return productContext.Licenses.All().Select(
                l => new LicenseItemModel
                {
                    ActivationKey = l.ActivationKey,
                    ValidUntil = l.ValidUntil,
                    IsTrial = l.IsEvaluation,
                    IsSubscription = l.Advanced.IsSubscription,
                    Features = l.Advanced.AllFeatures().Select(f => f.Key)
                });
        }
    }
}
