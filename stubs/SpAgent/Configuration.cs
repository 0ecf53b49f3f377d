// Stand-in for the licensing SDK's configuration (Sp.Agent.Configuration): the distributor address and the local stores.
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Sp.Agent.Configuration
{
    public class AgentConfiguration
    {
        public Uri DistributorBaseUri { get; set; }

        /// <summary>
        /// The stand-in keeps its licence store in memory, so there is nothing on disk to verify.
        /// </summary>
        public void VerifyStoresInitialized()
        {
        }
    }

    public static class LocalStoreInitialization
    {
        public static void EnsureExistsAndConfigureAccessFor(SecurityIdentifier sid, DirectoryInfo directoryInfo)
        {
            directoryInfo.Create();
            DirectorySecurity security = directoryInfo.GetAccessControl();
            security.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.Modify,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
            directoryInfo.SetAccessControl(security);
        }
    }
}
