/*
 * Tests the app remover against real temp folders and the current user's registry. Each test
 * builds an InstallInfo record of copied files, root folders, a root registry path and added app
 * keys. It then runs the remover, either through its assembly's entry point or by calling
 * UninstallAppController directly, and asserts what was deleted and what stayed. Every folder and
 * key gets a unique GUID-based name and is removed again in finally, so runs neither collide nor
 * leave leftovers.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using Tallenex.Dock.AppRemover.Controllers;
using Tallenex.Dock.AppRemover.Model;
using Tallenex.Dock.AppRemover.Model.Install;
using Xunit;

namespace Dock.Tests
{
    public class AppRemoverTests
    {
        private static string NewTempFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call yields a fresh
            // folder under the temp path.
            string path = Path.Combine(Path.GetTempPath(), "AppRemoverTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// App keys are named by the app's GUID under RegistyConstants.PathToKeys; the tests open
        /// and delete them relative to HKEY_CURRENT_USER.
        /// </summary>
        private static string AppKey(string guid)
        {
            return RegistyConstants.PathToKeys + "\\" + guid;
        }

        [Fact]
        public void ProgramRemovesRecordedAppAndKeepsTheRest()
        {
            string root = NewTempFolder();
            string guid = Guid.NewGuid().ToString();
            string otherGuid = Guid.NewGuid().ToString();
            try
            {
                // The recorded app lives in DemoApp/1.0.0 with a nested sub folder, while the
                // sibling Other folder holds a file that must survive the removal.
                string version = Path.Combine(root, "Dock_Apps", "2016", "DemoApp", "1.0.0");
                string sub = Path.Combine(version, "sub");
                string keep = Path.Combine(root, "Dock_Apps", "2016", "Other", "keep.txt");
                Directory.CreateDirectory(sub);
                Directory.CreateDirectory(Path.GetDirectoryName(keep));
                File.WriteAllText(keep, "keep");
                InstallInfo info = new InstallInfo();
                foreach (string file in new[] { Path.Combine(version, "DemoApp.dll"), Path.Combine(sub, "res.txt") })
                {
                    File.WriteAllText(file, "x");
                    info.CopiedFiles.Add(file);
                }
                info.UsedRootFolders.Add(Path.Combine(root, "Dock_Apps"));
                // The root registry path is given as separate segments, top-down.
                info.UsedRootRegistryKeys.AddRange(new[] { "SOFTWARE", "DALSARA", "plus4revitDock", "Apps", "2016" });
                info.AddedRegistryKeys.Add(guid);
                // The record is saved into the version folder, and the test requires Save to
                // report success before going on.
                Assert.True(info.Save(version));
                // Two app keys exist: the recorded GUID's key should be deleted, while the
                // unrelated one must keep its AppName value.
                Registry.CurrentUser.CreateSubKey(AppKey(guid)).SetValue("AppName", "DemoApp");
                Registry.CurrentUser.CreateSubKey(AppKey(otherGuid)).SetValue("AppName", "Other");

                // The entry point gets a missing path first and the sub folder second. The
                // assertions require the app to be removed anyway, so the record must be reachable
                // from sub by searching upward to the version folder.
                typeof(UninstallAppController).Assembly.EntryPoint.Invoke(null, new object[] { new[] { Path.Combine(root, "missing"), sub } });

                // The whole DemoApp folder is expected gone, not just 1.0.0, while keep.txt, and
                // with it the shared 2016 tree, stays.
                Assert.False(Directory.Exists(Path.Combine(root, "Dock_Apps", "2016", "DemoApp")));
                Assert.True(File.Exists(keep));
                Assert.Null(Registry.CurrentUser.OpenSubKey(AppKey(guid)));
                Assert.Equal("Other", Registry.CurrentUser.OpenSubKey(AppKey(otherGuid)).GetValue("AppName"));
            }
            finally
            {
                // Passing false to DeleteSubKeyTree lets cleanup succeed whether or not the
                // remover already deleted the keys.
                Directory.Delete(root, true);
                Registry.CurrentUser.DeleteSubKeyTree(AppKey(guid), false);
                Registry.CurrentUser.DeleteSubKeyTree(AppKey(otherGuid), false);
            }
        }

        [Fact]
        public void RecordIsFoundUpwardFromSubFolderOnly()
        {
            string root = NewTempFolder();
            try
            {
                string version = Path.Combine(root, "App", "1.0.0");
                string deep = Path.Combine(version, "a", "b", "c");
                Directory.CreateDirectory(deep);
                InstallInfo saved = new InstallInfo();
                saved.AddedRegistryKeys.Add("app-guid");
                saved.Save(version);
                string found;

                // The record sits in App/1.0.0 and loading starts three levels below it, in a/b/c;
                // with true the load should walk up and report the record's folder in found.
                InstallInfo info = InstallInfo.Load(deep, true, out found);

                Assert.Equal(new List<string> { "app-guid" }, info.AddedRegistryKeys);
                Assert.Equal(version, found);
                // Loading from App, one level above the record, must return null, so the search
                // never looks down into subfolders.
                Assert.Null(InstallInfo.Load(Path.Combine(root, "App"), true, out found));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void EmptiedFoldersAndRootKeysGoNonEmptyOnesStay()
        {
            string root = NewTempFolder();
            string owner = "AppRemoverTests_" + Guid.NewGuid().ToString("N");
            string guid = Guid.NewGuid().ToString();
            try
            {
                // The empty root holds only nested empty directories and should vanish entirely,
                // whereas kept holds a user file and must remain.
                Directory.CreateDirectory(Path.Combine(root, "empty", "a", "b"));
                string keep = Path.Combine(root, "kept", "a", "user.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(keep));
                File.WriteAllText(keep, "user");
                // owner/Apps/2016 forms the recorded root chain; owner/Other is a sibling that
                // keeps owner itself alive.
                Registry.CurrentUser.CreateSubKey("SOFTWARE\\" + owner + "\\Apps\\2016").Close();
                Registry.CurrentUser.CreateSubKey("SOFTWARE\\" + owner + "\\Other").Close();
                Registry.CurrentUser.CreateSubKey(AppKey(guid)).Close();
                InstallInfo info = new InstallInfo();
                info.UsedRootFolders.Add(Path.Combine(root, "empty"));
                info.UsedRootFolders.Add(Path.Combine(root, "kept"));
                info.UsedRootRegistryKeys.AddRange(new[] { "SOFTWARE", owner, "Apps", "2016" });
                // A GUID with no key is listed before the real one, so deleting a missing key must
                // not stop the deletion of the keys after it.
                info.AddedRegistryKeys.Add(Guid.NewGuid().ToString());
                info.AddedRegistryKeys.Add(guid);

                // The controller is given the record in memory, with nothing saved to disk.
                new UninstallAppController(info).UninstallApp(null, false);

                Assert.False(Directory.Exists(Path.Combine(root, "empty")));
                Assert.True(File.Exists(keep));
                Assert.Null(Registry.CurrentUser.OpenSubKey(AppKey(guid)));
                // With 2016 emptied, Apps is expected removed too, while Other stays and so owner
                // remains.
                Assert.Null(Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + owner + "\\Apps"));
                Assert.NotNull(Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + owner + "\\Other"));
            }
            finally
            {
                Directory.Delete(root, true);
                Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\" + owner, false);
                Registry.CurrentUser.DeleteSubKeyTree(AppKey(guid), false);
            }
        }
    }
}
