/*
 * Carries the data for a trial or activation request: the Revit version, requested feature names,
 * client details, the activation key and licence flags. RevitVersion is taken from
 * ApplicationControllers.CurrentRevitVersion when the instance is created, so later changes to the
 * current version are not reflected. The Vendor getter prefers the theme's Vendor setting over any
 * value that was set.
 */
using System;
using System.Collections.Generic;
using Tallenex.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock16.Views.Themes;

namespace Dalsara.plus4revitDock16.Models
{
    public class TrialRequest
    {
        private ClientInfo clientData;
        /// <summary>
        /// A field initializer runs at construction, so this captures the version current at that
        /// moment.
        /// </summary>
        string revitVersion = ApplicationControllers.CurrentRevitVersion;
        private List<string> requestedFeatures = new List<string>();
        private string _activationKey = string.Empty;
        public string _token = "YOUR_SERVICE_TOKEN";
        public TrialRequest()
        {
        }

        public string RevitVersion
        {
            get { return revitVersion; }
            set { revitVersion = value; }
        }

        public List<string> RequestedFeatures
        {
            get { return requestedFeatures; }
            set { requestedFeatures = value; }
        }

        public string ActivationKey
        {
            get { return _activationKey; }
            set { _activationKey = value; }
        }

        public DateTime ValidUntil { get; set; }

        public bool IsTrial { get; set; }

        public bool IsSubscription { get; set; }

        public bool IsNetworkLicence { get; set; }

        public string LicenseType { get; set; }

        public ClientInfo ClientData
        {
            get { return clientData; }
            set { clientData = value; }
        }

        string vendor = "DALSARA";
        public string Vendor
        {
            // The theme value wins whenever it is not blank. For example, with a theme value "A",
            // setting Vendor to "B" still reads back "A". The stored field, which starts with a
            // built-in value, is used only when the theme value is blank.
            get
            {
                var veName = ThemeManager.GetValue("Vendor");
                if (String.IsNullOrWhiteSpace(veName))
                {
                    return vendor;
                }
                return veName;

            }
            set
            {
                vendor = value;
            }
        }
    }

    

}
