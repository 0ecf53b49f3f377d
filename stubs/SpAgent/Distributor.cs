// Stand-in for the licensing SDK's network licence distributor (Sp.Agent.Distributor, .Licensing.Acquiring): no distributor can be reached.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Sp.Agent.Distributor
{
    public class DistributorConnection
    {
        public bool CanConnect(Uri distributorBaseUri)
        {
            return false;
        }

        public string ServiceVersion(Uri distributorBaseUri)
        {
            throw new SocketException((int)SocketError.HostUnreachable);
        }
    }
}

namespace Sp.Agent.Licensing.Acquiring
{
    public class DistributedLicensing
    {
        public void Acquire(Func<ISet<string>[], IEnumerable<string>> selectFeatures)
        {
            throw new SocketException((int)SocketError.HostUnreachable);
        }
    }
}
