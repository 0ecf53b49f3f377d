/*
 * Reads and writes the distributor base address kept in the SpAgent configuration, converting
 * between Uri and string.
 */
using System;
using Sp.Agent;

namespace Dalsara.plus4revitDock16.Models.NLM
{
    public static class DistributorConfigurationRepository
    {
        /// <summary>
        /// A missing address comes back as an empty string, never null.
        /// </summary>
        public static string Load()
        {
            Uri distributorBaseUri = SpAgent.Configuration.DistributorBaseUri;
            return distributorBaseUri != null
                ? distributorBaseUri.ToString()
                : string.Empty;
        }

        /// <summary>
        /// An invalid model URL clears the stored address to null.
        /// </summary>
        public static void Save(ConfigurationModel model)
        {
            Uri distributorBaseUri = model.HasValidDistributorUrl()
                ? new Uri(model.DistributorUrl)
                : null;

            SpAgent.Configuration.DistributorBaseUri = distributorBaseUri;
        }

        /// <summary>
        /// Unlike the model overload, an invalid string leaves the stored address unchanged.
        /// </summary>
        public static void Save(string distributorUrl)
        {
            if (ConfigurationModel.IsValidDistributorUrl(distributorUrl))
            {
                Uri distributorBaseUri = new Uri(distributorUrl);
                SpAgent.Configuration.DistributorBaseUri = distributorBaseUri;
            }
        }
    }
}
