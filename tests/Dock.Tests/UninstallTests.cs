/*
 * Registers copies of the sample add-in the way the installer does, under the current Revit
 * version's tools folder. It then drives the dock's delayed uninstall and clear-older-versions
 * lists and its hide and toolbar commands, mostly checking their effect after another dock start
 * through TestHost. Each test instance has its own app key and store server. Registry keys,
 * folders, mark-file entries and the ProgramData option are shared with the machine, so Dispose
 * undoes them in order: it unlocks a locked folder, drops the mark, deletes keys and folders, then
 * prunes empty parents.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Controllers.UninstallApp;
using Dalsara.plus4revitDock16.Controllers.UpdateApp;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.Revit;
using Dalsara.plus4revitDock16.Views.WPF;
using Microsoft.Win32;
using Tallenex.Dock.Api.Model.Apps;
using Tallenex.Dock.AppRemover.Model;
using Xunit;

namespace Dock.Tests
{
    /// <summary>
    /// Delayed uninstall (D8), clearing older versions (D9), hide/unhide and toolbar state (D10), on
    /// apps registered as the installer registers them and processed as the dock's start does.
    /// </summary>
    public class UninstallTests : IDisposable
    {
        // The name the dock lists the sample under (its .addin Name), so also its folder's name.
        const string Name = "Sample Addin";
        /// <summary>
        /// A new key for each test instance, so keys or marks left by another test never match.
        /// </summary>
        readonly string guid = Guid.NewGuid().ToString();
        readonly LocalServer store = new LocalServer();
        /// <summary>
        /// Folder made immutable by a test; Dispose unlocks it first, or deleting the folder below
        /// would fail.
        /// </summary>
        string locked;

        static string AppData => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Holds the app's version folders: the dock's install root, its tools folder, the Revit
        /// version and the app name.
        /// </summary>
        static string AppFolder => Path.Combine(SettingsModel.User.GetRootFolderForInstall(), MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion, Name);
        /// <summary>
        /// Second location removed with the app, under AppData; its last part is the name followed
        /// by the Revit version.
        /// </summary>
        static string Alternative => Path.Combine(AppData, MsiAppInstaller.FolderDockToolsAlternative, ApplicationControllers.CurrentRevitVersion, Name + " " + ApplicationControllers.CurrentRevitVersion);

        public UninstallTests()
        {
            ThemeFile.Set("StoreUrl", store.BaseUrl + "store.xml");
        }

        /// <summary>Copies the sample add-in into the folder, reads and registers it as MsiAppInstaller.InstallApp does.</summary>
        void Install(string folder)
        {
            // ReadApp reads the copied assembly at its new path, so the registered app points into
            // the given folder.
            string dll = Copy(folder);
            SmartRevitAppBase app = new ReadAppFromDtxController().ReadApp(new AppDescription { AppGUID = guid, AppName = Name }, dll);
            new RegisterAppToRegistryController().RegisterApp(app);
        }

        static string Copy(string folder)
        {
            string bin = Path.GetDirectoryName(typeof(UninstallTests).Assembly.Location);
            Directory.CreateDirectory(folder);
            // true overwrites, so copying into a folder used before does not fail.
            File.Copy(Path.Combine(bin, "SampleAddin.addin"), Path.Combine(folder, "SampleAddin.addin"), true);
            File.Copy(Path.Combine(bin, "SampleAddin.dll"), Path.Combine(folder, "SampleAddin.dll"), true);
            return Path.Combine(folder, "SampleAddin.dll");
        }

        RegistryKey AppKey(RegistryHive hive)
        {
            // Registry64 view of the given hive; null when the app's key is absent.
            return RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).OpenSubKey(RegistyConstants.PathToKeys + "\\" + guid);
        }

        /// <summary>The app in the dock's My Tools list, null when not listed.</summary>
        SmartRevitAppModel Tool()
        {
            return ApplicationControllers.MyApps.FindApp(guid) as SmartRevitAppModel;
        }

        /// <summary>The app as the dock's installed-app reader lists it from the registry.</summary>
        SmartRevitAppModel Listed()
        {
            // Reads the registry rather than the dock's loaded list, so it shows what a next start
            // would find.
            return new RegisterAppToRegistryController().GetInstalledApps().SingleOrDefault(x => x.AppGUID == guid);
        }

        /// <summary>An immutable folder (chattr +i) cannot be emptied even by root, as a loaded DLL on Windows.</summary>
        static void Chattr(string mode, string path)
        {
            var chattr = Process.Start(new ProcessStartInfo("chattr", mode + " \"" + path + "\"") { UseShellExecute = false });
            chattr.WaitForExit();
            // A nonzero exit fails the test before the scenario runs.
            Assert.Equal(0, chattr.ExitCode);
        }

        public void Dispose()
        {
            if (locked != null) Chattr("-i", locked);
            // Remove returns true only when the mark was still there, so the file is saved only
            // then.
            if (DelayedUninstallController.DelayedAppsForUninstall.AppsToUninstall.Remove(guid)) DelayedUninstallController.DelayedAppsForUninstall.Save();
            foreach (RegistryHive hive in new[] { RegistryHive.CurrentUser, RegistryHive.LocalMachine })
            {
                // Both hives, because ProgramData installs write to LocalMachine.
                RegistryKey root = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
                root.DeleteSubKeyTree(RegistyConstants.PathToKeys + "\\" + guid, false);
                // Walks up PathToKeys one segment at a time, deleting each key left empty, and
                // stops at the first one with subkeys or values. The top segment has no backslash
                // and is never deleted; for A\B\C it tries A\B\C, then A\B.
                for (string key = RegistyConstants.PathToKeys; key.Contains("\\"); key = key.Substring(0, key.LastIndexOf('\\')))
                {
                    RegistryKey parent = root.OpenSubKey(key);
                    if (parent != null && (parent.SubKeyCount > 0 || parent.ValueCount > 0)) break;
                    root.DeleteSubKey(key, false);
                }
            }
            foreach (string folder in new[] { AppFolder, Alternative })
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
                // Removes parent folders that became empty, up to the first one that does not
                // exist or holds anything.
                for (string parent = Path.GetDirectoryName(folder); Directory.Exists(parent) && !Directory.EnumerateFileSystemEntries(parent).Any(); parent = Path.GetDirectoryName(parent))
                {
                    Directory.Delete(parent);
                }
            }
            SettingsModel.User.InstallAppsInProgramData = false;
            store.Dispose();
        }

        [Fact]
        public void MarkedAppIsRemovedAtNextStart()
        {
            string version = Path.Combine(AppFolder, "1.2.3.0");
            Install(version);
            Copy(Alternative);
            // The start returns Failed here (see TestHost), yet the app is listed, so loading it
            // ran.
            Assert.Equal(Result.Failed, TestHost.StartDock());
            Assert.NotNull(Tool());

            // AppCommands.UninstallApplication once the user says yes (a WPF prompt, followed through the code).
            Assert.True(DelayedUninstallController.DelayedAppsForUninstall.MarkAppForUninstall(guid));
            ApplicationControllers.ReloadMyAppsLite();
            Assert.Null(Tool());
            // Load reads the saved list anew, which shows the mark was written to disk.
            Assert.True(DelayedUninstallController.Load().IsAppMarkedForUninstall(guid));
            Assert.NotNull(AppKey(RegistryHive.CurrentUser));

            // The next start carries out the mark: the key, both folders and the mark go, and the
            // app is no longer listed.
            Assert.Equal(Result.Failed, TestHost.StartDock());

            Assert.Null(AppKey(RegistryHive.CurrentUser));
            Assert.False(Directory.Exists(AppFolder));
            Assert.False(Directory.Exists(Alternative));
            Assert.False(DelayedUninstallController.Load().IsAppMarkedForUninstall(guid));
            Assert.Null(Tool());
        }

        [Fact]
        public void AppMarkedTwiceIsListedOnceAndRemoved()
        {
            Install(Path.Combine(AppFolder, "1.2.3.0"));
            DelayedUninstallController marks = DelayedUninstallController.DelayedAppsForUninstall;

            Assert.True(marks.MarkAppForUninstall(guid));
            // A second mark returns false and adds no duplicate to the saved list.
            Assert.False(marks.MarkAppForUninstall(guid));
            Assert.Single(DelayedUninstallController.Load().AppsToUninstall, guid);

            Assert.Equal(Result.Failed, TestHost.StartDock());

            Assert.Null(AppKey(RegistryHive.CurrentUser));
            Assert.False(Directory.Exists(AppFolder));
        }

        [Fact]
        public void FolderThatCannotBeRemovedStaysButTheAppIsNoLongerListed()
        {
            string version = Path.Combine(AppFolder, "1.2.3.0");
            Install(version);
            // The version folder can no longer be emptied, as with a DLL loaded on Windows.
            Chattr("+i", locked = version);
            DelayedUninstallController.DelayedAppsForUninstall.MarkAppForUninstall(guid);

            // The keys go first; the folder's failure then shows an error message (WPF, throws under Mono).
            Assert.Equal(Result.Failed, TestHost.StartDock());

            // The key is gone and the app is no longer listed, while its files remain.
            Assert.Null(AppKey(RegistryHive.CurrentUser));
            Assert.True(File.Exists(Path.Combine(version, "SampleAddin.dll")));
            Assert.Null(Listed());
        }

        [Fact]
        public void WithoutMarkFilesNothingIsRemoved()
        {
            string older = Path.Combine(AppFolder, "1.0.0.0");
            Copy(older);
            Install(Path.Combine(AppFolder, "1.2.3.0"));
            string folder = Path.GetDirectoryName(AppFolder);
            // Both mark files lie in the parent of AppFolder; deleting them leaves nothing to
            // load.
            File.Delete(Path.Combine(folder, "DelayedAppsForUninstall.xml"));
            File.Delete(Path.Combine(folder, "DelayedAppsForClearAfterUpdate.xml"));

            // What DelayedAppsForUninstall and DelayedAppsForUpdate load at a start.
            DelayedUninstallController uninstall = DelayedUninstallController.Load();
            DelayedClearOlderAppVersionsController clear = DelayedClearOlderAppVersionsController.Load();
            uninstall.UninstallApps();
            clear.ClearOlderAppVersions();

            // Loaded without files, both lists are empty and running them removed nothing.
            Assert.Empty(uninstall.AppsToUninstall);
            Assert.Empty(clear.AppsToClearOlderAfterInstall);
            Assert.NotNull(Listed());
            Assert.True(Directory.Exists(older));
        }

        [Fact]
        public void ClearKeepsTheCurrentVersionAndRemovesOlderOnesAtNextStart()
        {
            Copy(Path.Combine(AppFolder, "1.0.0.0"));
            Copy(Path.Combine(AppFolder, "1.1.0.0"));
            Install(Path.Combine(AppFolder, "1.2.3.0"));
            Copy(Alternative);
            // As ApplicationControllers.AppInstalled/AppsInstalled/AppsInstalledUpdate mark an installed app.
            DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall(guid);

            Assert.Equal(Result.Failed, TestHost.StartDock());

            Assert.Equal(new[] { Path.Combine(AppFolder, "1.2.3.0") }, Directory.GetDirectories(AppFolder));
            Assert.False(Directory.Exists(Alternative));
            Assert.NotNull(Tool());
            // The clear mark is dropped once carried out.
            Assert.DoesNotContain(guid, DelayedClearOlderAppVersionsController.Load().AppsToClearOlderAfterInstall);
        }

        [Fact]
        public void HideThenUnhideIsReadBack()
        {
            Install(Path.Combine(AppFolder, "1.2.3.0"));
            Assert.Equal(Result.Failed, TestHost.StartDock());

            // Hide and unhide write IsVisibleInAppWindow to the app key, read back here from the
            // registry.
            AppCommands.HideApplication(guid);
            Assert.False(Listed().IsVisibleInAppWindow);

            AppCommands.UnhideApplication(guid);
            Assert.True(Listed().IsVisibleInAppWindow);
        }

        [Fact]
        public void ProgramDataAppKeepsVisibilityAndToolbarStateUnderTheMachineHive()
        {
            // With ProgramData install on, registration goes under LocalMachine.
            SettingsModel.User.InstallAppsInProgramData = true;
            Install(Path.Combine(AppFolder, "1.2.3.0"));
            Assert.Equal(Result.Failed, TestHost.StartDock());
            // The toolbar is off after the start, so the toggle below turns it on.
            Assert.False(Tool().IsCreateRevitToolbar);

            AppCommands.HideApplication(guid);
            // The dock's toolbar toggle; the ribbon work runs at once through the host's external event.
            AppRevitToolbarManager.CreateRevitToolbar.Execute(Tool());

            // Both values are written as text under LocalMachine, and nothing under CurrentUser.
            Assert.Null(AppKey(RegistryHive.CurrentUser));
            Assert.Equal("False", AppKey(RegistryHive.LocalMachine).GetValue("IsVisibleInAppWindow"));
            Assert.Equal("True", AppKey(RegistryHive.LocalMachine).GetValue("RevitToolbarIsVisible"));
            // A new start reads them back: hidden, with the toolbar on.
            Assert.Equal(Result.Failed, TestHost.StartDock());
            Assert.False(Tool().IsVisibleInAppWindow);
            Assert.True(Tool().IsCreateRevitToolbar);
        }
    }
}
