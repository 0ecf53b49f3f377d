// Stand-in for the licensing SDK's licence store and licences (Sp.Agent.Licensing); the store never holds a licence.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sp.Agent.Licensing
{
    public class LicenseStore
    {
        // Only a successful activation would add a licence, and the stand-in refuses every activation.
        readonly List<License> licenses = new List<License>();

        public IEnumerable<License> All()
        {
            return licenses;
        }

        public IEnumerable<License> Valid()
        {
            return licenses.Where(l => l.ValidUntil >= DateTime.Now);
        }
    }

    public class License
    {
        public string ActivationKey { get; }

        public DateTime ValidUntil { get; }

        public bool IsEvaluation { get; }

        public LicenseAdvanced Advanced { get; }
    }

    public class LicenseAdvanced
    {
        public bool IsSubscription { get; }

        readonly List<LicenseFeature> features = new List<LicenseFeature>();

        public IEnumerable<LicenseFeature> AllFeatures()
        {
            return features;
        }
    }

    public class LicenseFeature
    {
        public string Key { get; }
    }
}
