// Stand-in for the licensing SDK's product activation (Sp.Agent.Local, .Handling, .Stubbing): every activation is refused.
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Sp.Agent.Handling;
using Sp.Agent.Licensing;

namespace Sp.Agent.Local
{
    public class ProductActivation
    {
        static readonly Regex KeyShape = new Regex("^[A-Za-z0-9]{5}(-[A-Za-z0-9]{5}){4}$");

        public Task OnlineActivateAsync(string activationKey)
        {
            return Task.Run(() => { throw new ActivationRefusedException(activationKey); });
        }

        public bool IsWellFormedKey(string activationKey)
        {
            return activationKey != null && KeyShape.IsMatch(activationKey);
        }
    }
}

namespace Sp.Agent.Handling
{
    public class ActivationRefusedException : System.Exception
    {
        public ActivationRefusedException(string activationKey)
            : base(string.Format("Activation of key '{0}' was refused by the licence server.", activationKey))
        {
        }
    }
}

namespace Sp.Agent.Stubbing
{
    public class RefusingProduct : IProductContext
    {
        public LicenseStore Licenses { get; } = new LicenseStore();

        public Local.ProductActivation Activation { get; } = new Local.ProductActivation();
    }
}
