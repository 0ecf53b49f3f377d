/*
 * End-to-end install tests for the dock. Each test creates a Store, which builds installer
 * packages of a sample add-in, serves them and a catalogue from a local server, points the dock's
 * store address at it and starts the dock from its .addin as the host does. Clicks and batch
 * commands run on a SynchronizationContext that queues posted work, and the test pumps that queue
 * until a condition holds. These conditions count GUIDs reported by the installer's AppInstalled
 * and AppsInstalled events, or exceptions escaping posted steps. Assertions then read the app's
 * registry key, its folder under Store.Root and its InstallInfo record. Disposing the Store
 * removes keys, folders and downloads and restores the update option, so each test starts from the
 * same state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Dalsara.plus4revitDock16;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Controllers.UpdateApp;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.Revit;
using Dalsara.plus4revitDock16.Views.WPF;
using Microsoft.Win32;
using Tallenex.Dock.Api.Model.Apps;
using Tallenex.Dock.AppRemover.Model;
using Tallenex.Dock.AppRemover.Model.Install;
using Xunit;

namespace Dock.Tests
{
    public class InstallTests
    {
        [Fact]
        public void AppFromStoreIsUnpackedRegisteredAndRecorded()
        {
            using (var store = new Store("Allow"))
            {
                string guid = store.Offer("Install App", "Install Pkg", "1.0.0");
                store.Start();

                // The wait ends once the installer reports one install, or after 30 s.
                store.OnUiThread(() => ApplicationControllers.AppClicked(ApplicationControllers.MyApps.FindApp(guid)), () => store.Installed.Count == 1);

                // Install folders follow Root/app name/version/product name, here Install
                // App/1.0.0/Install Pkg.
                string folder = Path.Combine(Store.Root, "Install App", "1.0.0", "Install Pkg");
                Assert.True(File.Exists(Path.Combine(folder, "SampleAddin.dll")));
                Assert.True(File.Exists(Path.Combine(folder, "SampleAddin.addin")));
                RegistryKey key = Store.AppKey(guid);
                Assert.Equal("Install App", key.GetValue("AppName"));
                Assert.Equal("1.0.0", key.GetValue("Version"));
                Assert.Equal(folder, key.GetValue("AppConfiguration"));
                Assert.Equal("SampleAddin.dll", key.GetValue("AssemblyName"));
                // The saved record lists exactly this app's key, which is what the remover later
                // deletes.
                Assert.Equal(new[] { guid }, InstallInfo.Load(folder).AddedRegistryKeys);
                Assert.Equal(AppStoreStatus.Installed, ApplicationControllers.MyApps.FindApp(guid).AppInstallStatus);
                Assert.True(DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.IsAppMarkedForUpdate(guid));
                // The package was downloaded as InstallPkg-1.0.0.msi (product name without spaces,
                // a dash, then the version), and it must be gone after the install.
                Assert.False(File.Exists(Store.Download("InstallPkg-1.0.0.msi")));
            }
        }

        [Fact]
        public void PackInstallsOnlyItsToolsNotYetInstalled()
        {
            using (var store = new Store("Allow"))
            {
                string installed = store.Offer("Install App", "Install Pkg", "1.0.0");
                string other = store.Offer("Install Other", "Install Other Pkg", "1.0.0");
                string pack = store.OfferPack("Install Pack", "Install App", "Install Other");
                store.Start();
                // The first click installs the tool, so the pack click below has one of its two
                // tools already present.
                store.OnUiThread(() => ApplicationControllers.AppClicked(ApplicationControllers.MyApps.FindApp(installed)), () => store.Installed.Count == 1);

                // The installed latest opens on a click (no dock frame here) and downloads nothing.
                store.OnUiThread(() => ApplicationControllers.AppClicked(ApplicationControllers.MyApps.FindApp(installed)), () => true);
                // The pack names its tools by app name. Only Install Other is missing, so the
                // count going from 1 to 2 means just that one tool was installed.
                store.OnUiThread(() => ApplicationControllers.AppClicked(ApplicationControllers.MyApps.FindApp(pack)), () => store.Installed.Count == 2);

                Assert.Equal(new[] { installed, other }, store.Installed);
                // Installing the pack must not add keys to the record of the tool that was already
                // there.
                Assert.Equal(new[] { installed }, InstallInfo.Load(Path.Combine(Store.Root, "Install App", "1.0.0", "Install Pkg")).AddedRegistryKeys);
                Assert.True(File.Exists(Path.Combine(Store.Root, "Install Other", "1.0.0", "Install Other Pkg", "SampleAddin.dll")));
                Assert.Equal("Install Other", Store.AppKey(other).GetValue("AppName"));
                // The pack itself gets no app key.
                Assert.Null(Store.AppKey(pack));
            }
        }

        [Fact]
        public void BatchInstallRegistersEachApp()
        {
            using (var store = new Store("Allow"))
            {
                // An app whose assembly can't be read registers nothing; the apps after it still do.
                string unreadable = store.Offer("Install Broken", "Install Broken Pkg", "1.0.0", unreadable: true);
                string named = store.Offer("Install App", "Install Pkg", "1.0.0");
                // With no name in the store, the folder takes the package's ProductName.
                string unnamed = store.Offer(null, "Install Other Pkg", "2.0.0");
                store.Start();

                // Apps are looked up in the order unreadable, named, unnamed; the wait ends once
                // three GUIDs have been reported through either installer event.
                var apps = new[] { unreadable, named, unnamed }.Select(ApplicationControllers.MyApps.FindApp).ToList();
                store.OnUiThread(() => ApplicationControllers.InstallAppsClicked(apps), () => store.Installed.Count == 3);

                string namedFolder = Path.Combine(Store.Root, "Install App", "1.0.0", "Install Pkg");
                // With no AppName, the product name Install Other Pkg is used at both the app and
                // product levels of the path.
                string unnamedFolder = Path.Combine(Store.Root, "Install Other Pkg", "2.0.0", "Install Other Pkg");
                Assert.Equal(namedFolder, Store.AppKey(named).GetValue("AppConfiguration"));
                Assert.Equal("1.0.0", Store.AppKey(named).GetValue("Version"));
                Assert.Equal(unnamedFolder, Store.AppKey(unnamed).GetValue("AppConfiguration"));
                Assert.Equal("2.0.0", Store.AppKey(unnamed).GetValue("Version"));
                Assert.Equal(new[] { named }, InstallInfo.Load(namedFolder).AddedRegistryKeys);
                Assert.Equal(new[] { unnamed }, InstallInfo.Load(unnamedFolder).AddedRegistryKeys);
                // The unreadable app got no key, yet the apps listed after it were still
                // registered.
                Assert.Null(Store.AppKey(unreadable));
            }
        }

        [Fact]
        public void UpdateMovesRegisteredVersionAndNextStartClearsTheOlder()
        {
            using (var store = new Store("Notify"))
            {
                string guid = store.Offer("Install App", "Install Pkg", "1.0.0");
                store.Start();
                store.OnUiThread(() => ApplicationControllers.AppClicked(ApplicationControllers.MyApps.FindApp(guid)), () => store.Installed.Count == 1);
                // Offering with the same GUID replaces its catalogue entry and serves a 2.0.0
                // package under a new file name; ReloadMyAppsFull makes the dock read the changed
                // catalogue.
                store.Offer("Install App", "Install Pkg", "2.0.0", guid);
                ApplicationControllers.ReloadMyAppsFull();
                // The tool hidden from the dock and its ribbon toolbar switched on, from My Tools (the
                // toolbar button of a free tool first asks for client info, WPF: on from the step after).
                AppCommands.HideApplication(guid);
                ComponentManager.Ribbon.Tabs.Clear();
                AppRevitToolbarManager.CreateOrHide(InstalledAppsModel.FindApp(guid));
                // My Tools' status button hands the store's entry to the click.
                AppDescription app = ApplicationControllers.MyApps.GetAvailableShopApps().FindApp(guid);
                Assert.Equal(AppStoreStatus.Installed_Update_Available, app.AppInstallStatus);

                store.OnUiThread(() => ApplicationControllers.AppClicked(app), () => store.Installed.Count == 2);

                Assert.Equal("2.0.0", Store.AppKey(guid).GetValue("Version"));
                // The settings changed before the update are expected to carry over into the
                // updated key, with values read back as the strings False and True.
                Assert.Equal(new[] { "False", "True" }, new[] { "IsVisibleInAppWindow", "RevitToolbarIsVisible" }.Select(n => Store.AppKey(guid).GetValue(n)));
                Assert.Equal(Path.Combine(Store.Root, "Install App", "2.0.0", "Install Pkg"), Store.AppKey(guid).GetValue("AppConfiguration"));
                // The update takes effect only after a restart, so the older 1.0.0 folder is still
                // present at this point.
                Assert.True(ApplicationControllers.IsAppInRestartState(guid));
                // A second Start shuts the previous instance down first, like a host restart;
                // during that start the older version's folder is expected to be cleared.
                store.Start();
                Assert.False(Directory.Exists(Path.Combine(Store.Root, "Install App", "1.0.0")));
                Assert.True(File.Exists(Path.Combine(Store.Root, "Install App", "2.0.0", "Install Pkg", "SampleAddin.dll")));
            }
        }

        [Fact]
        public void AutoUpdateAtStartInstallsTheNewerVersionsAndLeavesAFailedDownloadAsItWas()
        {
            using (var store = new Store("Auto"))
            {
                string guid = store.Offer("Install App", "Install Pkg", "1.0.0");
                string failed = store.Offer("Install Other", "Install Other Pkg", "1.0.0");
                store.Start();
                var apps = new[] { guid, failed }.Select(ApplicationControllers.MyApps.FindApp).ToList();
                store.OnUiThread(() => ApplicationControllers.InstallAppsClicked(apps), () => store.Installed.Count == 2);
                store.Offer("Install App", "Install Pkg", "2.0.0", guid);
                store.Offer("Install Other", "Install Other Pkg", "2.0.0", failed);
                // Removing the 2.0.0 package while the catalogue still lists it makes only that
                // download fail. Files is locked at every access in this file.
                lock (store.Server.Files) store.Server.Files.Remove("InstallOtherPkg-2.0.0.msi");

                // Start reaches AutoUpdateAllAps (option Auto, two updates). Under Mono its progress
                // window (WinForms, no display) throws there; the apps it collects go on from here.
                store.Start();
                // The apps that start left marked for update are collected here and updated
                // directly, without pumping a UI queue.
                var updates = ApplicationControllers.MyApps.MyApps.Where(x => x.AppInstallStatus == AppStoreStatus.Installed_Update_Available).ToList();
                // Both GUIDs are compared in sorted order, since the order of MyApps is not what
                // is checked.
                Assert.Equal(new[] { guid, failed }.OrderBy(g => g), updates.Select(x => x.AppGUID).OrderBy(g => g));
                ApplicationControllers.UpdateAppsClicked(updates);

                Assert.Equal("2.0.0", Store.AppKey(guid).GetValue("Version"));
                Assert.True(File.Exists(Path.Combine(Store.Root, "Install App", "2.0.0", "Install Pkg", "SampleAddin.dll")));
                Assert.True(ApplicationControllers.IsAppInRestartState(guid));
                // The failed app keeps its 1.0.0 version and folder, is not in restart state, and
                // after a reload still shows an update.
                Assert.Equal("1.0.0", Store.AppKey(failed).GetValue("Version"));
                Assert.Equal(Path.Combine(Store.Root, "Install Other", "1.0.0", "Install Other Pkg"), Store.AppKey(failed).GetValue("AppConfiguration"));
                Assert.False(ApplicationControllers.IsAppInRestartState(failed));
                Assert.False(Ac.Gui.Forms.Progress.IsShown);
                ApplicationControllers.ReloadMyAppsFull();
                Assert.Equal(AppStoreStatus.Installed_Update_Available, ApplicationControllers.MyApps.FindApp(failed).AppInstallStatus);
            }
        }

        [Fact]
        public void FailedDownloadIsReportedAndInstallsNothing()
        {
            using (var store = new Store("Allow"))
            {
                string single = store.Offer("Install App", "Install Pkg", "1.0.0");
                string batch = store.Offer("Install Other", "Install Other Pkg", "1.0.0");
                store.Start();
                // Both packages are removed after Start, so the catalogue still offers them while
                // their downloads fail.
                lock (store.Server.Files)
                {
                    store.Server.Files.Remove("InstallPkg-1.0.0.msi");
                    store.Server.Files.Remove("InstallOtherPkg-1.0.0.msi");
                }

                // Each wait counts escaped exceptions rather than installs, since a failed
                // download reports through a step that throws.
                store.OnUiThread(() => ApplicationControllers.AppClicked(ApplicationControllers.MyApps.FindApp(single)), () => store.Escaped.Count == 1);
                store.OnUiThread(() => ApplicationControllers.InstallAppsClicked(new List<AppDescription> { ApplicationControllers.MyApps.FindApp(batch) }), () => store.Escaped.Count == 2);

                // The report is the dock's modal message; with no dock shown it has no presenter and throws.
                Assert.All(store.Escaped, e => Assert.Contains("ModalContentMessageBoxUtils.ShowMessage", e.StackTrace));
                Assert.Empty(store.Installed);
                Assert.Null(Store.AppKey(single));
                Assert.Null(Store.AppKey(batch));
                // A failed download must leave no app folder behind.
                Assert.False(Directory.Exists(Path.Combine(Store.Root, "Install App")));
                Assert.False(Directory.Exists(Path.Combine(Store.Root, "Install Other")));
            }
        }

        /// <summary>
        /// A store on 127.0.0.1 offering packages of the sample add-in, the dock started on it by a
        /// host stand-in, and the host's UI thread. Disposing removes what the installs left.
        /// </summary>
        sealed class Store : IDisposable
        {
            /// <summary>
            /// The base folder under roaming application data where installs are expected to land,
            /// per app name, version and product name.
            /// </summary>
            public static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TOOLS 4 BIM", "2016");
            public readonly LocalServer Server = new LocalServer();
            /// <summary>
            /// GUIDs in the order the installer events report them; Escaped collects exceptions
            /// thrown by posted UI steps.
            /// </summary>
            public readonly List<string> Installed = new List<string>();
            public readonly List<Exception> Escaped = new List<Exception>();
            /// <summary>
            /// Private temp folder holding copies of the sample add-in and the built packages; it
            /// is deleted on Dispose.
            /// </summary>
            readonly string dir = TestFolders.New();
            /// <summary>
            /// Catalogue entries keyed by GUID, so re-offering a GUID replaces its entry; the keys
            /// also drive registry cleanup on Dispose.
            /// </summary>
            readonly Dictionary<string, string> catalogue = new Dictionary<string, string>();
            /// <summary>
            /// App folder names and package file names, kept so Dispose can delete what the
            /// installs and downloads created.
            /// </summary>
            readonly List<string> folders = new List<string>();
            readonly List<string> files = new List<string>();
            readonly UIControlledApplication host = new UIControlledApplication(new UIApplication(new Application()));
            const string Options = @"SOFTWARE\DALSARA\plus4revitDock\2016\Dock";
            /// <summary>
            /// The option's value before the test, or null if it had none, so Dispose can restore
            /// it.
            /// </summary>
            readonly object updateSetting;
            /// <summary>
            /// The application started last; it is shut down before the next Start and on Dispose.
            /// </summary>
            IExternalApplication start;

            public Store(string updateSetting)
            {
                // Under Mono a writable key closed by the dock drops every other writable handle to
                // it, so the options key is opened for each use.
                this.updateSetting = Registry.CurrentUser.CreateSubKey(Options).GetValue("UpdateSettings");
                // The update option is written before Start, so the dock reads it during startup.
                Registry.CurrentUser.CreateSubKey(Options).SetValue("UpdateSettings", updateSetting);
                string bin = Path.GetDirectoryName(typeof(Store).Assembly.Location);
                File.Copy(Path.Combine(bin, "SampleAddin.dll"), Path.Combine(dir, "SampleAddin.dll"));
                File.Copy(Path.Combine(bin, "SampleAddin.addin"), Path.Combine(dir, "SampleAddin.addin"));
                // A file named like the add-in but holding plain text, so a package built from it
                // carries a DLL that is not an assembly.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "unreadable")).FullName, "SampleAddin.dll"), "no assembly");
                ThemeFile.Set("StoreUrl", Server.BaseUrl + "store.xml");
                // The installer events are static, so these handlers are removed on Dispose to
                // keep a later Store from receiving them.
                MsiAppInstaller.AppInstalled += Single;
                MsiAppInstaller.AppsInstalled += Batch;
            }

            void Single(AppDescription app) { Installed.Add(app.AppGUID); }

            void Batch(List<AppDescription> apps) { Installed.AddRange(apps.Select(x => x.AppGUID)); }

            public static RegistryKey AppKey(string guid)
            {
                return Registry.CurrentUser.OpenSubKey(RegistyConstants.PathToKeys + "\\" + guid);
            }

            public static string Download(string file)
            {
                return Path.Combine(Path.GetTempPath(), "TOOLS4BIM", file);
            }

            /// <summary>Builds and serves a package of the sample add-in and lists it in the store.</summary>
            public string Offer(string appName, string productName, string version, string guid = null, bool unreadable = false)
            {
                // Example: Offer("Install App", "Install Pkg", "1.0.0") builds
                // InstallPkg-1.0.0.msi from the add-in DLL and .addin, records Install App for
                // cleanup and lists an entry whose InstallerUrl is the base URL plus that file
                // name. A null appName omits the AppName attribute and records the product name
                // instead.
                guid = guid ?? Guid.NewGuid().ToString();
                string file = productName.Replace(" ", "") + "-" + version + ".msi";
                byte[] package = File.ReadAllBytes(Packages.Build(dir, productName, version, unreadable ? "unreadable/SampleAddin.dll" : "SampleAddin.dll", "SampleAddin.addin"));
                lock (Server.Files) Server.Files[file] = package;
                folders.Add(appName ?? productName);
                files.Add(file);
                return List(guid, string.Format("<AppDescription {0}AppGUID=\"{1}\"><AppCommerceType>Free</AppCommerceType><Version>{2}</Version><InstallerUrl>{3}{4}</InstallerUrl></AppDescription>",
                    appName == null ? "" : "AppName=\"" + appName + "\" ", guid, version, Server.BaseUrl, file));
            }

            public string OfferPack(string name, params string[] tools)
            {
                string guid = Guid.NewGuid().ToString();
                // The pack entry has no Version and lists its tools by app name, each as a string
                // element.
                return List(guid, string.Format("<AppDescription xsi:type=\"Pack\" AppName=\"{0}\" AppGUID=\"{1}\"><AppCommerceType>Free</AppCommerceType><InstallerUrl>{2}pack</InstallerUrl><ToolsInPack>{3}</ToolsInPack></AppDescription>",
                    name, guid, Server.BaseUrl, string.Concat(tools.Select(t => "<string>" + t + "</string>"))));
            }

            string List(string guid, string entry)
            {
                catalogue[guid] = entry;
                // The whole catalogue is rebuilt from every entry on each change. The xsi
                // namespace declaration is what lets pack entries use xsi:type.
                byte[] xml = System.Text.Encoding.UTF8.GetBytes("<AppStoreSource xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><AppsForRevit><AvailableApps RevitVersion=\"2016\"><Apps>"
                    + string.Concat(catalogue.Values) + "</Apps></AvailableApps></AppsForRevit></AppStoreSource>");
                lock (Server.Files) Server.Files["store.xml"] = xml;
                return guid;
            }

            /// <summary>Starts the dock as the host does, from the class its .addin names.</summary>
            public void Start()
            {
                start?.OnShutdown(host);
                // Loads the dock's .addin from next to its assembly and gets the external
                // application it names.
                start = Host.Program.Load(Path.Combine(Path.GetDirectoryName(typeof(ApplicationControllers).Assembly.Location), "Dalsara.plus4revitDock16.addin"));
                start.OnStartup(host);
            }

            /// <summary>
            /// Runs the action on the host's UI thread stand-in, then runs what the downloads post back
            /// to it until done (at most 30 s); what escapes a posted step is kept in Escaped.
            /// </summary>
            public void OnUiThread(Action action, Func<bool> done)
            {
                var uiThread = new UiThread();
                SynchronizationContext previous = SynchronizationContext.Current;
                // Installing this context on the calling thread makes the dock's posted callbacks
                // land in Work instead of running elsewhere.
                SynchronizationContext.SetSynchronizationContext(uiThread);
                try
                {
                    action();
                    DateTime end = DateTime.Now.AddSeconds(30);
                    Action next;
                    while (!done() && DateTime.Now < end)
                    {
                        // The 100 ms timeout lets the loop recheck done and the deadline even when
                        // nothing is posted. If done never holds, the method returns after 30 s
                        // without failing and the assertions that follow fail instead.
                        if (uiThread.Work.TryTake(out next, 100))
                        {
                            try { next(); }
                            catch (Exception e) { Escaped.Add(e); }
                        }
                    }
                }
                finally
                {
                    // The previous context is restored even if the action throws, so later tests
                    // do not post into a dead queue.
                    SynchronizationContext.SetSynchronizationContext(previous);
                }
            }

            public void Dispose()
            {
                // Shutdown comes first so the dock stops before its keys and folders are deleted.
                start?.OnShutdown(host);
                MsiAppInstaller.AppInstalled -= Single;
                MsiAppInstaller.AppsInstalled -= Batch;
                foreach (string guid in catalogue.Keys)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(RegistyConstants.PathToKeys + "\\" + guid, false);
                    // Clearing the session's updated list keeps a later test from seeing this
                    // test's apps in restart state.
                    ApplicationControllers.AppsUpdatedInThisRevitSession.Remove(guid);
                }
                foreach (string folder in folders.Select(f => Path.Combine(Root, f)).Where(Directory.Exists))
                {
                    Directory.Delete(folder, true);
                }
                foreach (string file in files.Select(Download).Where(File.Exists))
                {
                    File.Delete(file);
                }
                // With no value before the test, the option is removed instead of being left as
                // Allow, Notify or Auto.
                if (updateSetting == null) Registry.CurrentUser.CreateSubKey(Options).DeleteValue("UpdateSettings", false);
                else Registry.CurrentUser.CreateSubKey(Options).SetValue("UpdateSettings", updateSetting);
                Server.Dispose();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Only Post is overridden: posted callbacks queue up in Work, an unbounded queue, until
        /// OnUiThread takes and runs them one at a time.
        /// </summary>
        sealed class UiThread : SynchronizationContext
        {
            public readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                Work.Add(() => d(state));
            }
        }
    }
}
