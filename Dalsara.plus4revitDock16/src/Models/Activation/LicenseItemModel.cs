using System;
using System.Collections.Generic;

namespace Dalsara.plus4revitDock16.Models.Activation
{
    /// <summary>
    /// One licence as the dock sees it; Features holds the licensed feature (app) names.
    /// </summary>
    public class LicenseItemModel
    {
        public string ActivationKey { get; set; }

        public DateTime ValidUntil { get; set; }

        public bool IsTrial { get; set; }

        public bool IsSubscription { get; set; }

        public bool IsNetworkLicence { get; set; }

        public IEnumerable<string> Features { get; set; }

        public string LicenseType { get; set; }
    }
}
