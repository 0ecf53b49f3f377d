using System;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Sp.Agent;
using Xunit;

namespace Dock.Tests
{
    public class StubsTests
    {
        [Fact]
        public void LicenceStandInRefuses()
        {
            Assert.Empty(SpAgent.Product.Licenses.Valid());
            Assert.True(SpAgent.Product.Activation.IsWellFormedKey("ABCDE-12345-FGHIJ-67890-KLMNO"));
            var activation = SpAgent.Product.Activation.OnlineActivateAsync("ABCDE-12345-FGHIJ-67890-KLMNO");
            var ex = Assert.ThrowsAny<AggregateException>(() => activation.Wait());
            Assert.True(activation.IsFaulted);
            Assert.Contains("refused", ex.Flatten().InnerException.Message);
            Assert.False(SpAgent.Distributors.CanConnect(new Uri("http://127.0.0.1:8998/")));
        }

        [Fact]
        public void InstallerReadsProductNameAndVersion()
        {
            string dir = TestFolders.New();
            File.WriteAllText(Path.Combine(dir, "tool.txt"), "tool");
            Packages.Build(dir, "Tiny Tool", "1.2.3", "tool.txt");

            try
            {
                Assert.Equal("Tiny Tool", ReadProperty(Path.Combine(dir, "Tiny Tool.msi"), "ProductName"));
                Assert.Equal("1.2.3", ReadProperty(Path.Combine(dir, "Tiny Tool.msi"), "ProductVersion"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // The same calls and query as MsiAppInstaller.GetPropertyFromMSI.
        static string ReadProperty(string msi, string propertyName)
        {
            using (Database msiDatabase = new Database(msi, DatabaseOpenMode.ReadOnly))
            {
                View productView = msiDatabase.OpenView(string.Format("SELECT Value FROM Property WHERE Property='{0}'", propertyName));
                productView.Execute();
                var record = productView.Fetch();
                return record == null ? null : record.GetString(1);
            }
        }
    }
}
