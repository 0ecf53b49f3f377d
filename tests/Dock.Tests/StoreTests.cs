/*
 * Starts the dock against a store catalogue served by a LocalServer and checks what it builds from
 * it. It covers the shop catalogue for the running Revit version and for another, the dock's own
 * newest version, and the My Tools list, which merges apps registered on the machine with their
 * store entries. Each test serves XML built by App and Serve and may register copies of the sample
 * add-in through Install. It then calls StartDock and reads the results from the static
 * ApplicationControllers. The constructor points the theme file's StoreUrl at the server. Dispose
 * restores the theme file text, the update option, the registered app keys and the temporary
 * folder, since all of them outlive a test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Models;
using Microsoft.Win32;
using Tallenex.Dock.Api.Model.Apps;
using Tallenex.Dock.AppRemover.Model;
using Xunit;

namespace Dock.Tests
{
    /// <summary>Store catalogue (D2) and My Tools list (D3), run as the dock runs them at start (Start.OnStartup).</summary>
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// Fixed app keys that differ only in their last character, so ordering them as text gives
        /// Alpha, Beta, Gamma.
        /// </summary>
        const string Alpha = "0a1b2c3d-0000-4000-8000-00000000000a", Beta = "0a1b2c3d-0000-4000-8000-00000000000b", Gamma = "0a1b2c3d-0000-4000-8000-00000000000c";
        /// <summary>
        /// HKCU key holding the dock's options; StartDock writes UpdateSettings here.
        /// </summary>
        const string DockOptions = @"SOFTWARE\DALSARA\plus4revitDock\2016\Dock";
        static readonly string Bin = Path.GetDirectoryName(typeof(StoreTests).Assembly.Location);
        static readonly string ThemePath = Path.Combine(Bin, "Dalsara.plus4revitDock16.Theme.xml");
        /// <summary>The version an installed copy of the sample add-in reads as (its assembly's), and a newer one.</summary>
        static readonly Version Installed = AssemblyName.GetAssemblyName(Path.Combine(Bin, "SampleAddin.dll")).Version;
        static readonly string Newer = new Version(Installed.Major, Installed.Minor + 1, 0, 0).ToString();
        /// <summary>
        /// Theme text read when the test instance is built, before any ThemeFile.Set, and written
        /// back in Dispose.
        /// </summary>
        readonly string theme = File.ReadAllText(ThemePath);
        /// <summary>
        /// Temporary folder for installed copies, deleted with everything in it in Dispose.
        /// </summary>
        readonly string root = TestFolders.New();
        readonly LocalServer server = new LocalServer();
        /// <summary>
        /// App keys registered by Install, for Dispose to delete.
        /// </summary>
        readonly List<string> installed = new List<string>();

        public StoreTests()
        {
            ThemeFile.Set("StoreUrl", server.BaseUrl + "store.xml");
        }

        public void Dispose()
        {
            server.Dispose();
            File.WriteAllText(ThemePath, theme);
            // false: no error when UpdateSettings is absent.
            Registry.CurrentUser.CreateSubKey(DockOptions).DeleteValue("UpdateSettings", false);
            installed.ForEach(guid => Registry.CurrentUser.DeleteSubKeyTree(RegistyConstants.PathToKeys + "\\" + guid, false));
            Directory.Delete(root, true);
        }

        /// <summary>A store entry in the shape XmlSerializer reads into AppDescription, or Pack with tools (by name).</summary>
        static string App(string guid, string name, string version, string commerce, string extra = "", params string[] tools)
        {
            return string.Format("<AppDescription {5}AppName=\"{0}\" AppGUID=\"{1}\"><Version>{2}</Version><AppCommerceType>{3}</AppCommerceType>{4}{6}</AppDescription>",
                name, guid, version, commerce, extra, tools.Length > 0 ? "xsi:type=\"Pack\" " : "",
                tools.Length > 0 ? "<ToolsInPack>" + string.Concat(tools.Select(t => "<string>" + t + "</string>")) + "</ToolsInPack>" : "");
        }

        static string Installer(string file)
        {
            // No port, so these URLs don't address the LocalServer; the tests only compare them as
            // text.
            return "<InstallerUrl>http://127.0.0.1/" + file + "</InstallerUrl>";
        }

        /// <summary>Serves a store catalogue: one dock entry, the given apps for 2016 and those for 2017.</summary>
        void Serve(string file, string[] apps2016, params string[] apps2017)
        {
            string xml = "<?xml version=\"1.0\"?><AppStoreSource xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                "<Docks><Dock RevitVersion=\"2016\" AppGUID=\"d0c4d0c4-0000-4000-8000-000000000000\"><Version>9.0.0.0</Version>" + Installer("dock.msi") + "</Dock></Docks><AppsForRevit>" +
                "<AvailableApps RevitVersion=\"2016\"><Apps>" + string.Concat(apps2016) + "</Apps></AvailableApps>" +
                "<AvailableApps RevitVersion=\"2017\"><Apps>" + string.Concat(apps2017) + "</Apps></AvailableApps></AppsForRevit></AppStoreSource>";
            // The server thread reads Files under the same lock.
            lock (server.Files) server.Files[file] = Encoding.UTF8.GetBytes(xml);
        }

        /// <summary>Installs a copy of the sample add-in as the installer does: read it from its folder with its store entry, register it.</summary>
        void Install(string guid, string name)
        {
            // Each app name gets its own folder under root, with a version subfolder 1.0.
            string folder = Path.Combine(root, name, "1.0");
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "SampleAddin.dll", "SampleAddin.addin" })
            {
                File.Copy(Path.Combine(Bin, file), Path.Combine(folder, file));
            }
            // ReadApp builds the app from the copied assembly and the given description; the
            // "(installed)" text later tells the registered entry apart from the store one.
            var app = new ReadAppFromDtxController().ReadApp(new AppDescription { AppGUID = guid, AppName = name, Description = name + " (installed)" }, Path.Combine(folder, "SampleAddin.dll"));
            // Writes the app's key under RegistyConstants.PathToKeys, the key Dispose deletes.
            new RegisterAppToRegistryController().RegisterApp(app);
            installed.Add(guid);
        }

        /// <summary>The host starts the dock (Start, named in its .addin) with the user's update option set.</summary>
        static void StartDock(string updateSettings = "Notify")
        {
            // Written before the start, which reads this option.
            Registry.CurrentUser.CreateSubKey(DockOptions).SetValue("UpdateSettings", updateSettings);
            TestHost.StartDock();
        }

        [Fact]
        public void StoreCatalogueIsReadAndRefreshedFromTheProductList()
        {
            // Catalogue for 2016: free Alpha, commercial Beta and a pack of both by name, plus one
            // app only for 2017.
            Serve("store.xml", new[] {
                App(Alpha, "Alpha Tool", "1.0.0.0", "Free", Installer("a.msi")),
                App(Beta, "Beta Tool", "1.0.0.0", "Commercial", Installer("b.msi")),
                App(Gamma, "Gamma Pack", "1.0.0.0", "Commercial", Installer("p.msi"), "Alpha Tool", "Beta Tool") },
                App(Guid.NewGuid().ToString(), "Older Host Tool", "1.0.0.0", "Free"));
            // Product list with newer versions: Alpha has no installer, Gamma is marked as a Pack
            // group, and one app is absent from the catalogue.
            Serve("list.xml", new[] {
                App(Beta, "Beta Tool", "2.0.0.0", "Commercial", Installer("b2.msi")),
                App(Alpha, "Alpha Tool", "1.5.0.0", "Free"),
                App(Gamma, "Gamma Pack", "1.1.0.0", "Commercial", Installer("p2.msi") + "<ToolGroup>Pack</ToolGroup>"),
                App(Guid.NewGuid().ToString(), "Server Only", "1.0.0.0", "Free", Installer("s.msi")) });
            // Partial update: the list refreshes only entries the catalogue already has.
            ThemeFile.Set("UpdateStoreXmlFromWebOnlyPartially", "true");
            ThemeFile.Set("StoreListUrl", server.BaseUrl + "list.xml");

            StartDock();

            Assert.Equal("", ApplicationControllers.ErrorMessageOnConnection);
            Assert.Equal("9.0.0.0", ApplicationControllers.MyApps.GetLattestDockFromShop().Version);
            var shop = ApplicationControllers.MyApps.GetAvailableShopApps();
            Assert.Equal(new[] { "Alpha Tool 1.5.0.0 ComingSoon", "Beta Tool 2.0.0.0 http://127.0.0.1/b2.msi", "Gamma Pack 1.1.0.0 http://127.0.0.1/p2.msi" },
                shop.Apps.Select(a => a.AppName + " " + a.Version + " " + (a.AppInstallStatus == AppStoreStatus.ComingSoon ? "ComingSoon" : a.InstallerUrl)));
            // Gamma stays a Pack through the catalogue's xsi:type and takes ToolGroup Pack from
            // the list.
            var pack = Assert.IsType<Pack>(shop.FindApp(Gamma));
            Assert.Equal(ToolGroup.Pack, pack.ToolGroup);
            // The pack lists its tools by name, as the pack install finds them.
            Assert.Equal(new[] { Alpha, Beta }, pack.ToolsInPack.Select(name => shop.Apps.Single(x => x.AppName == name).AppGUID));
            // The 2017 apps come from the catalogue alone.
            Assert.Equal("Older Host Tool", ApplicationControllers.MyApps.AppSource.GetAvailableApps("2017").Apps.Single().AppName);
        }

        [Fact]
        public void MyToolsMergesInstalledAppsWithTheStore()
        {
            Install(Alpha, "Alpha Tool");
            Install(Beta, "Beta Tool");
            // Alpha's store version equals the installed one and Beta's is newer; Gamma is a
            // commercial pack, not installed and listed only after activation.
            Serve("store.xml", new[] {
                App(Alpha, "Alpha Tool", Installed.ToString(), "Free", Installer("a.msi")),
                App(Beta, "Beta Tool", Newer, "Commercial", Installer("b.msi")),
                App(Gamma, "Gamma Pack", "1.0.0.0", "Commercial", Installer("p.msi") + "<ToolGroup>Pack</ToolGroup><VisibleInListsOnlyAfterActivation>true</VisibleInListsOnlyAfterActivation>", "Alpha Tool", "Beta Tool") });

            StartDock();

            var myApps = ApplicationControllers.MyApps;
            Assert.Equal("", ApplicationControllers.ErrorMessageOnConnection);
            // MyApps may hold other apps, so the keys are filtered to these three and sorted.
            Assert.Equal(new[] { Alpha, Beta, Gamma }, myApps.MyApps.Select(a => a.AppGUID).Where(new[] { Alpha, Beta, Gamma }.Contains).OrderBy(g => g));
            AppDescription alpha = myApps.FindApp(Alpha), beta = myApps.FindApp(Beta), pack = myApps.FindApp(Gamma);
            // Equal versions give Installed, a newer store version gives
            // Installed_Update_Available and counts as the one update, and an unregistered app
            // gives NotInstalled.
            Assert.Equal(new[] { AppStoreStatus.Installed, AppStoreStatus.Installed_Update_Available, AppStoreStatus.NotInstalled }, new[] { alpha.AppInstallStatus, beta.AppInstallStatus, pack.AppInstallStatus });
            Assert.Equal(1, myApps.AppUpdateCount);
            // Free Alpha is Activated and the commercial ones are not, so their My Tools group is
            // AwaitingActivation and the pack, visible only after activation, is hidden.
            Assert.Equal(new[] { AppActivationStatus.Activated, AppActivationStatus.NonActivated, AppActivationStatus.NonActivated }, new[] { alpha.ActivationStatus, beta.ActivationStatus, pack.ActivationStatus });
            Assert.Equal(new[] { ToolGroup.Tool, ToolGroup.AwaitingActivation, ToolGroup.AwaitingActivation }, new[] { alpha.ToolGroupForMyTools, beta.ToolGroupForMyTools, pack.ToolGroupForMyTools });
            Assert.Equal(new[] { true, true, false }, new[] { alpha.ShowInList, beta.ShowInList, pack.ShowInList });
            // Beta is the installed app model: its version comes from the installed assembly,
            // while the installer URL and commerce type come from its store entry.
            var installedBeta = Assert.IsType<SmartRevitAppModel>(beta);
            Assert.Equal(Installed.ToString(), installedBeta.Version);
            Assert.Equal("http://127.0.0.1/b.msi", installedBeta.InstallerUrl);
            Assert.Equal(AppCommercialType.Commercial, installedBeta.AppCommerceType);

            // A reload clears the loaded apps and reads them anew; a cleared one reports no more changes.
            var reported = new List<object>();
            // Records each app that reports a property change through LoadedApps.
            PropertyChangedEventHandler report = (sender, e) => reported.Add(sender);
            InstalledAppsModel.LoadedApps.ItemPropertyChanged += report;
            // The reload replaces the loaded apps: a later change on the old Beta must not reach
            // the handler, and FindApp returns a new instance.
            ApplicationControllers.ReloadMyAppsLite();
            installedBeta.InstalProgress = 50;
            InstalledAppsModel.LoadedApps.ItemPropertyChanged -= report;
            Assert.NotSame(installedBeta, myApps.FindApp(Beta));
            Assert.DoesNotContain(installedBeta, reported);
        }

        /// <summary>
        /// Notify flags a newer store version (count 1) and nothing when the versions are equal;
        /// Allow flags nothing, even for a newer version.
        /// </summary>
        [Theory]
        [InlineData("Notify", true, true)]
        [InlineData("Notify", false, false)]
        [InlineData("Allow", true, false)]
        public void NewerStoreVersionMakesAnInstalledAppNeedAnUpdate(string updateSettings, bool storeIsNewer, bool needsUpdate)
        {
            Install(Alpha, "Alpha Tool");
            Serve("store.xml", new[] { App(Alpha, "Alpha Tool", storeIsNewer ? Newer : Installed.ToString(), "Free", Installer("a.msi")) });

            StartDock(updateSettings);

            Assert.Equal(needsUpdate ? AppStoreStatus.Installed_Update_Available : AppStoreStatus.Installed, ApplicationControllers.MyApps.FindApp(Alpha).AppInstallStatus);
            Assert.Equal(needsUpdate ? 1 : 0, ApplicationControllers.MyApps.AppUpdateCount);
        }

        /// <summary>
        /// An installed app with no store entry is still listed as Installed with its registered
        /// description and counts no update. With the store unreachable, AppSource and the
        /// store-only Beta are absent and the connection message names the URL.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void InstalledAppWithoutStoreEntryIsListedAsInstalled(bool storeReachable)
        {
            Install(Alpha, "Alpha Tool");
            Serve("store.xml", new[] { App(Beta, "Beta Tool", "1.0.0.0", "Free", Installer("b.msi")) });
            if (!storeReachable)
            {
                // Closing the listener makes the store request fail.
                server.Dispose();
            }

            StartDock();

            var alpha = Assert.IsType<SmartRevitAppModel>(ApplicationControllers.MyApps.FindApp(Alpha));
            Assert.Equal(AppStoreStatus.Installed, alpha.AppInstallStatus);
            Assert.Equal("Alpha Tool (installed)", alpha.Description);
            Assert.Equal(0, ApplicationControllers.MyApps.AppUpdateCount);
            Assert.Equal(storeReachable, ApplicationControllers.MyApps.AppSource != null);
            Assert.Equal(storeReachable, ApplicationControllers.MyApps.FindApp(Beta) != null);
            if (storeReachable)
            {
                Assert.Equal("", ApplicationControllers.ErrorMessageOnConnection);
            }
            else
            {
                // The message holds the store URL after "connection to:" and a newline.
                Assert.Contains("connection to:\n" + server.BaseUrl + "store.xml", ApplicationControllers.ErrorMessageOnConnection);
            }
        }
    }
}
