// Stand-in for the licensing SDK's entry point (Sp.Agent.SpAgent): a licence server that always refuses.
using Sp.Agent.Configuration;
using Sp.Agent.Distributor;
using Sp.Agent.Licensing;
using Sp.Agent.Licensing.Acquiring;
using Sp.Agent.Local;
using Sp.Agent.Stubbing;

namespace Sp.Agent
{
    public static class SpAgent
    {
        public static AgentConfiguration Configuration { get; } = new AgentConfiguration();

        public static IProductContext Product { get; } = new RefusingProduct();

        public static DistributorConnection Distributors { get; } = new DistributorConnection();

        public static DistributedLicensing Distributed { get; } = new DistributedLicensing();
    }

    public interface IProductContext
    {
        LicenseStore Licenses { get; }

        ProductActivation Activation { get; }
    }
}
