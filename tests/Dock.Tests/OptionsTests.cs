/*
 * Tests of the dock's options, its self-update check and download, and deployment from an
 * installer folder. The constructor and Dispose both run Cleanup, so each test starts and ends
 * with the Dock key deleted in both registry hives and SettingsModel.User reset. Options go from
 * SettingsModel.User to the registry through WriteOptionsToRegister. They come back through
 * RetrieveOptionsFromRegister, and SetOptions then applies them to the ribbon toggle. Deployment
 * tests build MSI packages in a fresh folder, write an InstallOptions.xml, and call
 * MsiAppInstaller.InstallAppsFromMsiFilesInFolder. They then check the registry, the installed
 * files and the session log.
 */
using System;
using System.IO;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.NLM;
using Dalsara.plus4revitDock16.Views;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Tallenex.Dock.AppRemover.Model;
using Xunit;

namespace Dock.Tests
{
    /// <summary>
    /// D17 options, D18 dock self-update, D19 deployment by the installer.
    /// </summary>
    public class OptionsTests : IDisposable
    {
        const string DockKey = @"SOFTWARE\DALSARA\plus4revitDock\2016\Dock";
        /// <summary>
        /// The deployed sample add-in's registry key is expected under this GUID. Tests open it to
        /// check the registration and delete it in cleanup.
        /// </summary>
        const string SampleGuid = "1F0E2D3C-4B5A-4978-8695-A4B3C2D1E0F9";

        /// <summary>
        /// xUnit creates a new instance for each test, so Cleanup runs before every test and again
        /// in Dispose after it.
        /// </summary>
        public OptionsTests()
        {
            Cleanup();
        }

        public void Dispose()
        {
            Cleanup();
        }

        /// <summary>Both hives' Dock keys gone, options back to the model's defaults.</summary>
        static void Cleanup()
        {
            // Passing false ignores a key that is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(DockKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(DockKey, false);
            ResetOptions();
        }

        static void ResetOptions()
        {
            SettingsModel.User.RunDockOnRevitStartup = true;
            SettingsModel.User.StoreTabVisible = true;
            SettingsModel.User.UseNetworkLicences = false;
            SettingsModel.User.InstallAppsInProgramData = false;
            SettingsModel.User.UpdateActionSetting = UpdateAction.Allow;
        }

        // D17: what the Options form's OK writes is what the next start reads and applies.
        [Fact]
        public void OptionsWrittenByTheFormAreReadAndAppliedAtStart()
        {
            // Each option is set to the opposite of its ResetOptions value. After the reset below,
            // only a correct reread can restore them.
            SettingsModel.User.RunDockOnRevitStartup = false;
            SettingsModel.User.StoreTabVisible = false;
            SettingsModel.User.UseNetworkLicences = true;
            SettingsModel.User.InstallAppsInProgramData = true;
            SettingsModel.User.UpdateActionSetting = UpdateAction.Notify;
            OptionsController.WriteOptionsToRegister();
            // The in-memory model is reset so that only the registry read can bring the written
            // values back.
            ResetOptions();

            OptionsController.RetrieveOptionsFromRegister();
            OptionsController.SetOptions();

            Assert.False(SettingsModel.User.RunDockOnRevitStartup);
            Assert.False(SettingsModel.User.StoreTabVisible);
            Assert.True(SettingsModel.User.UseNetworkLicences);
            Assert.True(SettingsModel.User.InstallAppsInProgramData);
            Assert.Equal(UpdateAction.Notify, SettingsModel.User.UpdateActionSetting);
            // With the dock not shown at start, the ribbon toggle is On: pressing the button shows
            // it.
            Assert.Equal(Ribbon.ToggleStatus.On, Ribbon.ShowHideDock.ToggleStatus);
            // RunDockOnRevitStartup is stored under the value name DockDefaultVisible, as "False".
            Assert.Equal("False", Registry.CurrentUser.OpenSubKey(DockKey).GetValue("DockDefaultVisible"));
        }

        // D17 rules: only "True" reads as true, a missing or unknown value keeps the model's, the
        // machine-wide program-data value wins, the dock shown at start makes the button hide it;
        // the news date goes through the same key.
        [Fact]
        public void OptionsReadRules()
        {
            RegistryKey user = Registry.CurrentUser.CreateSubKey(DockKey);
            // Lowercase "true" does not count as true, so RunDockOnRevitStartup reads false even
            // though its reset value was true.
            user.SetValue("DockDefaultVisible", "true");
            // An unknown update setting is ignored, keeping the Auto set just below.
            user.SetValue("UpdateSettings", "Sometimes");
            user.SetValue("InstallAppsInProgramData", "False");
            // The user hive says False and the machine hive says True. The assertion expects the
            // machine value to win.
            Registry.LocalMachine.CreateSubKey(DockKey).SetValue("InstallAppsInProgramData", "True");
            SettingsModel.User.UpdateActionSetting = UpdateAction.Auto;

            OptionsController.RetrieveOptionsFromRegister();
            OptionsController.SetOptions();

            Assert.False(SettingsModel.User.RunDockOnRevitStartup);
            Assert.True(SettingsModel.User.StoreTabVisible);
            Assert.Equal(UpdateAction.Auto, SettingsModel.User.UpdateActionSetting);
            Assert.True(SettingsModel.User.InstallAppsInProgramData);
            Assert.Equal(Ribbon.ToggleStatus.On, Ribbon.ShowHideDock.ToggleStatus);

            // With the dock shown at start, SetOptions turns the toggle Off, so the button hides
            // the dock.
            SettingsModel.User.RunDockOnRevitStartup = true;
            OptionsController.SetOptions();
            Assert.Equal(Ribbon.ToggleStatus.Off, Ribbon.ShowHideDock.ToggleStatus);

            DateTime date = new DateTime(2016, 3, 4, 5, 6, 7);
            // The news date is written and read through the same key; the round trip must give
            // back the exact value.
            OptionsController.SetLattestNewsDate(date);
            Assert.Equal(date, OptionsController.GetLattestNewsDate());
        }

        // D17: once the host is up, the dock's pane is shown or hidden by "dock visible at start".
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DockPaneFollowsTheVisibleAtStartOption(bool visible)
        {
            // bool.ToString gives "True" or "False", the only spellings the read rules treat as
            // true or false.
            Registry.CurrentUser.CreateSubKey(DockKey).SetValue("DockDefaultVisible", visible.ToString());
            var uiApplication = new UIApplication(new Application());
            var host = new UIControlledApplication(uiApplication);
            // The dock's own page can't be built under Mono, so its pane is registered here.
            host.RegisterDockablePane(new DockablePaneId(ConstantsModel.SmartRevitDockGuid), "Dock", new PaneProvider());
            DockablePane pane = host.GetDockablePane(new DockablePaneId(ConstantsModel.SmartRevitDockGuid));
            // When the dock should be visible, the pane is hidden first, so a shown pane at the
            // end must come from the dock's start.
            if (visible) pane.Hide();

            TestHost.StartDock(host);
            // Raises the host's startup events. The assertion runs after them, showing the pane
            // state is applied by then.
            Host.Program.RaiseStartupEvents(host, uiApplication);

            Assert.Equal(visible, pane.IsShown());
        }

        /// <summary>
        /// An empty provider is enough to register the pane.
        /// </summary>
        sealed class PaneProvider : IDockablePaneProvider
        {
            public void SetupDockablePane(DockablePaneProviderData data)
            {
            }
        }

        // D18: the title bar's update notice follows the store's dock entry for 2016.
        [Theory]
        [InlineData("99.0.0.0", true)]
        [InlineData("1.0.0.0", false)]
        [InlineData("0.9", false)]
        public void StoreDockEntryNewerThanTheDockMakesTheUpdateAvailable(string storeVersion, bool available)
        {
            Assert.Equal("1.0.0.0", typeof(ApplicationControllers).Assembly.GetName().Version.ToString());
            using (var server = new LocalServer())
            {
                // The other Revit version's entry has a far higher version. The result must follow
                // only the dock's own version's entry.
                server.Files["store.xml"] = Encoding.UTF8.GetBytes(
                    "<AppStoreSource><Docks>" +
                    "<Dock RevitVersion=\"2015\"><Version>100.0</Version></Dock>" +
                    "<Dock RevitVersion=\"2016\"><Version>" + storeVersion + "</Version><InstallerUrl>" + server.BaseUrl + "dock.msi</InstallerUrl></Dock>" +
                    "</Docks><AppsForRevit /></AppStoreSource>");
                ThemeFile.Set("StoreUrl", server.BaseUrl + "store.xml");
                try
                {
                    // Cleared so the controller built next creates its own checker from this
                    // store.
                    ApplicationControllers.DockUpdateChecker = null;
                    new ApplicationControllers(true);
                    ApplicationControllers.ReloadMyAppsFull();

                    Assert.Equal(available, ApplicationControllers.DockUpdateChecker.IsDockUpdateAvailable);
                }
                finally
                {
                    ApplicationControllers.DockUpdateChecker = null;
                    ThemeFile.Set("StoreUrl", "https://dock-store.example/AppStoreSource.xml");
                }
            }
        }

        // D18: the dialog's update: a download that fails runs no installer and reports no install step.
        [Fact]
        public void FailedDockUpdateDownloadRunsNoInstaller()
        {
            using (var server = new LocalServer())
            {
                var steps = new System.Collections.Generic.List<string>();
                var reports = new Reports();
                System.Threading.SynchronizationContext previous = System.Threading.SynchronizationContext.Current;
                // Reports is made current so posted callbacks run inline, and the test learns when
                // one throws.
                System.Threading.SynchronizationContext.SetSynchronizationContext(reports);
                try
                {
                    new UpdateCheckController(new Dalsara.plus4revitDock16.Models.AppStore.Dock { InstallerUrl = server.BaseUrl + "dock.msi" })
                        .DownloadAndInstallDockUpdate(progress => { }, () => steps.Add("installing"), code => steps.Add("installed"));
                }
                finally
                {
                    System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
                }

                // The report is a WPF message box, which throws here.
                Assert.True(reports.Escaped.Wait(30000));
                // Neither the installing step nor the installed callback ran after the failed
                // download.
                Assert.Empty(steps);
            }
        }

        sealed class Reports : System.Threading.SynchronizationContext
        {
            /// <summary>
            /// Set when a posted callback throws. The test waits on it to know the failure report
            /// was reached.
            /// </summary>
            public readonly System.Threading.ManualResetEventSlim Escaped = new System.Threading.ManualResetEventSlim();

            public override void Post(System.Threading.SendOrPostCallback d, object state)
            {
                // Runs the callback synchronously on the posting thread. An exception only sets
                // the flag and does not propagate.
                try { d(state); }
                catch { Escaped.Set(); }
            }
        }

        // D19: the installer's custom action applies the folder's InstallOptions and installs the
        // listed tool, logging to the session.
        [Fact]
        public void DeploymentFolderSetsOptionsAndInstallsTheListedTool()
        {
            string folder = TestFolders.New();
            string bin = Path.GetDirectoryName(typeof(OptionsTests).Assembly.Location);
            // Root of the tool's install folder. The deployed DLL lies below it, under the package
            // version and then the package name.
            string installed = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), MsiAppInstaller.FolderDockTools, "2016", "OptionsDeployTool");
            string appKey = RegistyConstants.PathToKeys + "\\" + SampleGuid;
            // The current distributor setting is saved so finally can restore it after deployment
            // overwrites it.
            string distributor = DistributorConfigurationRepository.Load();
            try
            {
                File.Copy(Path.Combine(bin, "SampleAddin.dll"), Path.Combine(folder, "SampleAddin.dll"));
                File.Copy(Path.Combine(bin, "SampleAddin.addin"), Path.Combine(folder, "SampleAddin.addin"));
                // Builds the package that the InstallTools entry names by file, containing the DLL
                // and its manifest.
                Packages.Build(folder, "OptionsDeployTool 2016", "1.2.3", "SampleAddin.dll", "SampleAddin.addin");
                // Every dock option is set away from its default. One listed tool exists in the
                // folder and one does not.
                File.WriteAllText(Path.Combine(folder, "InstallOptions.xml"),
@"<InstallOptions>
  <DockConfiguration>
    <StartDockOnRevitStartup>false</StartDockOnRevitStartup>
    <StoreTabVisibility>false</StoreTabVisibility>
    <UpdateSettings>Auto</UpdateSettings>
    <NetworkLicensePath>http://127.0.0.1:5093/</NetworkLicensePath>
  </DockConfiguration>
  <DockAppOptions>
    <InstallTools><App Name=""Sample Addin"" File=""OptionsDeployTool 2016.msi"" /><App Name=""Missing"" File=""missing.msi"" /></InstallTools>
    <VisibleToolsInFavorites><App Name=""Sample Addin"" /></VisibleToolsInFavorites>
  </DockAppOptions>
</InstallOptions>");
                // This session collects the custom action's log in LogLines.
                Session session = new Session();

                MsiAppInstaller.InstallAppsFromMsiFilesInFolder(session, folder);

                RegistryKey dock = Registry.CurrentUser.OpenSubKey(DockKey);
                // StartDockOnRevitStartup false is written as DockDefaultVisible "False".
                Assert.Equal("False", dock.GetValue("DockDefaultVisible"));
                Assert.Equal("False", dock.GetValue("StoreTabVisible"));
                Assert.Equal("Auto", dock.GetValue("UpdateSettings"));
                // A NetworkLicensePath both turns network licences on and is saved as the
                // distributor URL, checked on the next line.
                Assert.Equal("True", dock.GetValue("UseNetworkLicences"));
                Assert.Equal("http://127.0.0.1:5093/", DistributorConfigurationRepository.Load());

                string dll = Path.Combine(installed, "1.2.3", "OptionsDeployTool 2016", "SampleAddin.dll");
                Assert.True(File.Exists(dll));
                RegistryKey app = Registry.CurrentUser.OpenSubKey(appKey);
                Assert.Equal("Sample Addin", app.GetValue("AppName"));
                Assert.Equal("SampleAddin.dll", app.GetValue("AssemblyName"));
                Assert.Equal(Path.GetDirectoryName(dll), app.GetValue("AppConfiguration"));
                // Listing the tool in VisibleToolsInFavorites writes lowercase "true" for the app
                // window, while the Revit toolbar flag is "False".
                Assert.Equal("true", app.GetValue("IsVisibleInAppWindow"));
                Assert.Equal("False", app.GetValue("RevitToolbarIsVisible"));
                Assert.Contains(session.LogLines, l => l.StartsWith("TOOlS4BIM DOCK : Registering app Sample Addin"));
                // The absent missing.msi is never put forward for install, though it is listed.
                Assert.DoesNotContain(session.LogLines, l => l.Contains("missing.msi for install"));
            }
            finally
            {
                // Writes back the distributor URL saved before deployment.
                DistributorConfigurationRepository.Save(new ConfigurationModel { DistributorUrl = distributor });
                Registry.CurrentUser.DeleteSubKeyTree(appKey, false);
                if (Directory.Exists(installed)) Directory.Delete(installed, true);
                Directory.Delete(folder, true);
            }
        }

        // D19 without an installer session: the listed tool still installs.
        [Fact]
        public void DeploymentWithoutSessionInstallsTheListedTool()
        {
            string folder = TestFolders.New();
            string bin = Path.GetDirectoryName(typeof(OptionsTests).Assembly.Location);
            string installed = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), MsiAppInstaller.FolderDockTools, "2016", "OptionsNoSessionTool");
            try
            {
                File.Copy(Path.Combine(bin, "SampleAddin.dll"), Path.Combine(folder, "SampleAddin.dll"));
                Packages.Build(folder, "OptionsNoSessionTool 2016", "1.0.0", "SampleAddin.dll");
                File.WriteAllText(Path.Combine(folder, "InstallOptions.xml"),
                    "<InstallOptions><DockAppOptions><InstallTools><App Name=\"Sample Addin\" File=\"OptionsNoSessionTool 2016.msi\" /></InstallTools></DockAppOptions></InstallOptions>");

                // A null session still installs; no log is written anywhere.
                MsiAppInstaller.InstallAppsFromMsiFilesInFolder(null, folder);

                Assert.True(File.Exists(Path.Combine(installed, "1.0.0", "OptionsNoSessionTool 2016", "SampleAddin.dll")));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(RegistyConstants.PathToKeys + "\\" + SampleGuid, false);
                if (Directory.Exists(installed)) Directory.Delete(installed, true);
                Directory.Delete(folder, true);
            }
        }

        // D19 rules: a missing folder and an XML that is no InstallOptions are logged and skipped;
        // options the file leaves out take DockConfig's defaults; a listed file that is not there
        // starts no extraction.
        [Fact]
        public void DeploymentSkipsWhatItCannotReadAndLogsIt()
        {
            string folder = TestFolders.New();
            try
            {
                // XML without an InstallOptions root is logged as unopenable and skipped.
                File.WriteAllText(Path.Combine(folder, "other.xml"), "<Other />");
                // Only UpdateSettings is given. The other options must fall back to defaults, and
                // the listed MSI is absent.
                File.WriteAllText(Path.Combine(folder, "options.xml"),
                    "<InstallOptions><DockConfiguration><UpdateSettings>Notify</UpdateSettings></DockConfiguration>" +
                    "<DockAppOptions><InstallTools><App Name=\"Gone\" File=\"gone.msi\" /></InstallTools></DockAppOptions></InstallOptions>");
                Session session = new Session();

                // A folder that does not exist is logged as an error, and the second call still
                // goes ahead.
                MsiAppInstaller.InstallAppsFromMsiFilesInFolder(session, Path.Combine(folder, "missing"));
                MsiAppInstaller.InstallAppsFromMsiFilesInFolder(session, folder);

                Assert.Contains(session.LogLines, l => l.StartsWith("ERROR : Installation call directory") && l.Contains("missing"));
                Assert.Contains(session.LogLines, l => l.StartsWith("ERROR : Could not open installation configuration file") && l.EndsWith("other.xml"));
                Assert.DoesNotContain(session.LogLines, l => l.Contains("Starting extraction process"));
                RegistryKey dock = Registry.CurrentUser.OpenSubKey(DockKey);
                Assert.Equal("Notify", dock.GetValue("UpdateSettings"));
                // Omitted options get the defaults: the dock visible at start and the store tab
                // shown. UseNetworkLicences is not written at all.
                Assert.Equal("True", dock.GetValue("DockDefaultVisible"));
                Assert.Equal("True", dock.GetValue("StoreTabVisible"));
                Assert.Null(dock.GetValue("UseNetworkLicences"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
