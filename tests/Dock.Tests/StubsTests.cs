using System;
using System.Diagnostics;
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
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "tool.txt"), "tool");
            File.WriteAllText(Path.Combine(dir, "tool.wxs"),
@"<?xml version=""1.0""?>
<Wix xmlns=""http://schemas.microsoft.com/wix/2006/wi"">
  <Product Id=""*"" Name=""Tiny Tool"" Version=""1.2.3"" Manufacturer=""Test"" Language=""1033"" UpgradeCode=""6f1c2d3e-0000-4000-8000-000000000001"">
    <Package InstallerVersion=""200"" Compressed=""yes""/>
    <Media Id=""1"" Cabinet=""tool.cab"" EmbedCab=""yes""/>
    <Directory Id=""TARGETDIR"" Name=""SourceDir"">
      <Directory Id=""INSTALLDIR"" Name=""Tiny"">
        <Component Id=""Tool"" Guid=""6f1c2d3e-0000-4000-8000-000000000002"">
          <File Id=""ToolTxt"" Source=""tool.txt""/>
        </Component>
      </Directory>
    </Directory>
    <Feature Id=""Main"" Level=""1""><ComponentRef Id=""Tool""/></Feature>
  </Product>
</Wix>");
            var wixl = Process.Start(new ProcessStartInfo("wixl", "-o tool.msi tool.wxs") { WorkingDirectory = dir, UseShellExecute = false });
            wixl.WaitForExit();
            Assert.Equal(0, wixl.ExitCode);

            try
            {
                Assert.Equal("Tiny Tool", ReadProperty(Path.Combine(dir, "tool.msi"), "ProductName"));
                Assert.Equal("1.2.3", ReadProperty(Path.Combine(dir, "tool.msi"), "ProductVersion"));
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
