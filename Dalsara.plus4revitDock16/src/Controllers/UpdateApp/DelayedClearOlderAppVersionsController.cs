/*
 * Keeps a list of app GUIDs, persisted as XML, whose older version folders are to be removed in a
 * later run. The list lives in one file per Revit version under the dock's install root, and
 * DelayedAppsForUpdate loads it lazily as a shared instance. MarkAppForClearOlderAfterInstall
 * appends a GUID and saves at once. ClearOlderAppVersions later matches the GUIDs against the
 * installed apps read from the registry, removes old folders for each match, then empties and
 * saves the list.
 */
using Tallenex.Dock.AppRemover.Controllers;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace Dalsara.plus4revitDock16.Controllers.UpdateApp
{
    /// <summary>
    /// Delayed clear. Because can not clear revit loaded dlls from Update Application Phase- it must be done after all revit instances are closed.
    /// </summary>
    public class DelayedClearOlderAppVersionsController
    {
        /// <summary>
        /// Cached by DelayedAppsForUpdate; being static, it is not written to the XML.
        /// </summary>
        static DelayedClearOlderAppVersionsController _singletonInstance;

        /// <summary>
        /// The state written to and read from the XML file; MarkAppForClearOlderAfterInstall adds a
        /// GUID only once.
        /// </summary>
        public List<string> AppsToClearOlderAfterInstall = new List<string>();

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to rebuild the instance in
        /// Load.
        /// </summary>
        public DelayedClearOlderAppVersionsController()
        {
        }

        #region Static

        /// <summary>
        /// Loads on first access and returns that same instance afterwards.
        /// </summary>
        public static DelayedClearOlderAppVersionsController DelayedAppsForUpdate
        {
            get
            {
                if (_singletonInstance == null)
                {
                    _singletonInstance = Load();
                }
                return _singletonInstance;
            }
        }

        public bool IsAppMarkedForUpdate(string appGuid)
        {
            return AppsToClearOlderAfterInstall.Any(x => x == appGuid);
        }

        /// <summary>
        /// This gives the same result as IsAppMarkedForUpdate.
        /// </summary>
        public bool IsAppInstalledAndMarkedForUpdate(string appGuid)
        {
            return this.IsAppMarkedForUpdate(appGuid);
        }

        /// <summary>
        /// Saves right after adding, so the mark survives even if the process ends before
        /// ClearOlderAppVersions runs; a GUID already present causes no write.
        /// </summary>
        public void MarkAppForClearOlderAfterInstall(string appGuid)
        {
            try
            {
                if (!AppsToClearOlderAfterInstall.Contains(appGuid))
                {
                    AppsToClearOlderAfterInstall.Add(appGuid);
                    this.Save();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes to root install folder, then FolderDockTools, then the current Revit version,
        /// then DelayedAppsForClearAfterUpdate.xml, the same path Load reads. The folder is created
        /// when missing, and any failure is dropped silently.
        /// </summary>
        public void Save()
        {
            try
            {
                string path = Path.Combine(
                                                                Path.Combine(
                                                                SettingsModel.User.GetRootFolderForInstall(System.Environment.SpecialFolderOption.Create),
                                                                MsiAppInstaller.FolderDockTools,
                                                                ApplicationControllers.CurrentRevitVersion),
    "DelayedAppsForClearAfterUpdate.xml");
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                XmlSerializerUtils.SerializeXml(this, path);
            }
            catch
            {
                // die silently
            }
        }

        /// <summary>
        /// A missing or unreadable file yields an empty controller, so callers never receive null.
        /// </summary>
        public static DelayedClearOlderAppVersionsController Load()
        {
            string path = Path.Combine(
                                                                Path.Combine(
                                                                SettingsModel.User.GetRootFolderForInstall(System.Environment.SpecialFolderOption.Create),
                                                                MsiAppInstaller.FolderDockTools,
                                                                ApplicationControllers.CurrentRevitVersion),
    "DelayedAppsForClearAfterUpdate.xml");
            DelayedClearOlderAppVersionsController controller = null;
            try
            {
                controller = XmlSerializerUtils.DeserializeXmlFromPath(typeof(DelayedClearOlderAppVersionsController), path) as DelayedClearOlderAppVersionsController;
            }
            catch
            {
                // die silently
            }
            if (controller == null)
            {
                controller = new DelayedClearOlderAppVersionsController();
            }
            return controller;
        }
        #endregion


        #region Private

        /// <summary>
        /// Does anything only while GUIDs are pending. The list is emptied and saved even when no
        /// installed app matched, so unmatched GUIDs are dropped rather than kept for a later run.
        /// An exception before the clear leaves the list and the file unchanged.
        /// </summary>
        public void ClearOlderAppVersions()
        {
            try
            {
                if (AppsToClearOlderAfterInstall != null && AppsToClearOlderAfterInstall.Count > 0)
                {
                    List<SmartRevitAppModel> installedApps = AppsController.InstalledAppReader.GetInstalledApps();
                    if (!CollectionUtils.IsNullOrEmptyIList(installedApps))
                    {
                        foreach (string appGuid in AppsToClearOlderAfterInstall)
                        {
                            SmartRevitAppModel app = installedApps.FirstOrDefault(x => x.AppGUID == appGuid);
                            if (app != null)
                            {
                                this.ClearOlderAppVersions(app);
                            }
                        }
                    }
                    AppsToClearOlderAfterInstall.Clear();
                    this.Save();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Skips apps without a name or version, since both are passed to the folder removal.
        /// </summary>
        private void ClearOlderAppVersions(SmartRevitAppModel app)
        {
            try
            {
                if (app != null && !string.IsNullOrWhiteSpace(app.AppName) && !string.IsNullOrWhiteSpace(app.Version))
                {
                    string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // Older versions are searched under common ProgramData when apps are set to
                    // install there, otherwise under the user's roaming AppData.
                    if (SettingsModel.User.InstallAppsInProgramData)
                    {
                        appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    }

                    UninstallAppController.GetOlderVersionFoldersAndRemove(
      appDataFolder,
      MsiAppInstaller.FolderDockTools,
      ApplicationControllers.CurrentRevitVersion, app.AppName, app.Version, MsiAppInstaller.FolderDockToolsAlternative);

                    // delete alternative folder
                    try
                    {
                        // This path always uses roaming ApplicationData, whatever
                        // InstallAppsInProgramData says. For AppName "Tool" and a current Revit
                        // version value V, it removes AppData\FolderDockToolsAlternative\V\Tool V
                        // with all its contents.
                        string alternativeFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), MsiAppInstaller.FolderDockToolsAlternative, ApplicationControllers.CurrentRevitVersion, app.AppName + " " + ApplicationControllers.CurrentRevitVersion);
                        if (!string.IsNullOrWhiteSpace(alternativeFolder) && Directory.Exists(alternativeFolder))
                        {
                            Directory.Delete(alternativeFolder, true);
                        }

                    }
                    catch
                    {

                    }


                }
            }
            catch
            {

            }

        }
        #endregion
    }
}
