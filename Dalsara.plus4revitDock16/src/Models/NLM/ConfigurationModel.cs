using System;
using Microsoft.Deployment.WindowsInstaller;

namespace Dalsara.plus4revitDock16.Models.NLM
{
    /// <summary>
    /// Address of the network licence distributor.
    /// </summary>
    public class ConfigurationModel
    {
        public string DistributorUrl { get; set; }

        public bool HasValidDistributorUrl()
        {
            return IsValidDistributorUrl(DistributorUrl);
        }

        /// <summary>
        /// Valid: an absolute http address with a port of its own.
        /// </summary>
        public static bool IsValidDistributorUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Scheme == Uri.UriSchemeHttp && !uri.IsDefaultPort;
        }

        /// <summary>
        /// Makes a valid address the licensing agent's distributor. False when the address is not
        /// valid or cannot be set; the error goes to the installer session when there is one.
        /// </summary>
        public static bool SetDefaultUri(string url, Session session)
        {
            try
            {
                if (IsValidDistributorUrl(url))
                {
                    DistributorConfigurationRepository.Save(url);
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (session != null) session.Log($"ERROR TOOlS4BIM DOCK : License server address {url} could not be set:\n{ex.Message}");
            }
            return false;
        }
    }
}
