/*
 * Keeps a queue of app GUIDs to remove later and stores it as XML under the per-user install root,
 * in a folder for the current Revit version. The shared instance is loaded from that file on first
 * use. MarkAppForUninstall adds a GUID and writes the file at once, so memory and disk hold the
 * same queue. UninstallApps reads the installed apps, removes each queued app's registry entries
 * and then its folders, empties the queue, saves it and reloads the app list. Save and Load build
 * the same file path, so both must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tallenex.Dock.AppRemover.Utils;
using System.IO;
using System.Windows;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Utils;
using Ac.Mui;
using Tallenex.Dock.AppRemover.Controllers;
using Tallenex.Dock.AppRemover.Model;

namespace Dalsara.plus4revitDock16.Controllers.UninstallApp
{
    public class DelayedUninstallController
    {
        /// <summary>
        /// Public so the XML file holds it; it is the only state the saved file carries, since
        /// installedApps is private and XmlSerializer does not write it.
        /// </summary>
        public List<string> AppsToUninstall = new List<string>();
        /// <summary>
        /// Stays null until UninstallApps fills it just before its per-app loop; UninstallApp looks
        /// GUIDs up in this snapshot.
        /// </summary>
        List<SmartRevitAppModel> installedApps;
        static DelayedUninstallController _singletonInstance;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the instance in Load.
        /// </summary>
        public DelayedUninstallController()
        {

        }
        /// <summary>
        /// Read from disk once, on first access; later changes to the file are not seen by this
        /// instance.
        /// </summary>
        public static DelayedUninstallController DelayedAppsForUninstall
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

        public bool IsAppMarkedForUninstall(string appGuid)
        {
            return AppsToUninstall.Any(x => x == appGuid);
        }
        /// <summary>
        /// Answers from the queue alone, exactly as IsAppMarkedForUninstall does.
        /// </summary>
        public bool IsAppInstalledAndMarkedForUninstall(string appGuid)
        {
            return IsAppMarkedForUninstall(appGuid);
        }


        /// <summary>
        /// Returns true only when the GUID was new and the file write succeeded. A GUID that is
        /// already queued returns false and writes nothing.
        /// </summary>
        public bool MarkAppForUninstall(string appGuid)
        {
            try
            {
                if (!AppsToUninstall.Contains(appGuid))
                {
                    AppsToUninstall.Add(appGuid);
                    // Save(true) shows its own error dialog, so no message is needed here.
                    if (Save(true))
                    {
                        return true;
                    }
                    else
                    {
                        // Undoing the add keeps the in-memory queue equal to the file, so a failed
                        // save leaves no mark that would vanish on restart.
                        AppsToUninstall.RemoveAll(x => x == appGuid);
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Saves the list of apps marked for uninstall on the disk
        /// </summary>
        /// <param name="showError">If an error message should be shown when the save fails</param>
        /// <returns>True if the save was successfull, false otherwise</returns>
        public bool Save(bool showError = false)
        {
            try
            {
                // The path is <install root>\<FolderDockTools>\<Revit
                // version>\DelayedAppsForUninstall.xml, and Load builds the same string.
                string filePath = Path.Combine(Path.Combine(SettingsModel.User.GetRootFolderForInstall(Environment.SpecialFolderOption.Create), MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion), "DelayedAppsForUninstall.xml");
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }
                XmlSerializerUtils.SerializeXml(this, filePath);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // Missing write rights get their own message, while any other failure shows the
                // exception text; either way the method returns false.
                if (showError)
                {
                    MessageBoxUtils.ShowErrorMessage(Localization.GetString("messageNoRightsToUninstall", "You have no permissions to uninstall applications.\nPlease run Revit as Administrator"));
                }
            }
            catch (Exception e)
            {
                if (showError)
                {
                    MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUnexpectedUninstallError", "Unexpected error occurred:\n{0}"), e.Message));
                }
            }

            return false;
        }


        public static DelayedUninstallController Load()
        {
            String filePath = Path.Combine(Path.Combine(SettingsModel.User.GetRootFolderForInstall(Environment.SpecialFolderOption.Create), MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion), "DelayedAppsForUninstall.xml");
            DelayedUninstallController reloadController = null;
            try
            {
                reloadController = XmlSerializerUtils.DeserializeXmlFromPath(typeof(DelayedUninstallController), filePath) as DelayedUninstallController;
            }
            catch 
            {
            }
            // A missing, unreadable or invalid file leaves reloadController null, and an empty
            // queue is used instead, so Load never throws to the caller.
            if (reloadController == null)
            {
                reloadController = new DelayedUninstallController();
            }
            return reloadController;
        }

        public void UninstallApps()
        {
            try
            {
                // When the queue is empty, nothing is read, saved or reloaded.
                if (AppsToUninstall != null && AppsToUninstall.Count > 0)
                {
                    // This must run before the loop, because UninstallApp searches this snapshot
                    // for each GUID.
                    this.installedApps = AppsController.InstalledAppReader.GetInstalledApps();
                    foreach (var appGuid in AppsToUninstall)
                    {
                        UninstallApp(appGuid);
                    }
                    // The queue is cleared even if some apps failed, because UninstallApp reports
                    // and swallows its own errors. An exception thrown before this line leaves the
                    // queue for the next run.
                    AppsToUninstall.Clear();
                    // This save shows no dialogs. If it fails, the old file still lists the GUIDs,
                    // so they are loaded again next time.
                    Save();

                    ApplicationControllers.ReloadMyAppsFull();
                }
            }
            catch
            {
            }
        }

        void UninstallApp(string appGuid)
        {
            SmartRevitAppModel app = null;
            try
            {
                // A queued GUID that is not among the installed apps is skipped without a message.
                app = installedApps.FirstOrDefault(x => x.AppGUID == appGuid);
                if (app != null)
                {
                    List<string> appsDirectory = new List<string>();
                    // ProgramData installs use one folder. Per-user installs check two layouts,
                    // the second under FolderDockToolsAlternative with the Revit version appended
                    // to the app folder name, and every one that exists is deleted.
                    if (SettingsModel.User.InstallAppsInProgramData)
                    {
                        string folderPathProgramData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion, app.AppName);
                        if (Directory.Exists(folderPathProgramData))
                        {
                            appsDirectory.Add(folderPathProgramData);
                        }
                    }
                    else
                    {
                        string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        string appsDirectoryPath = Path.Combine(folderPath, MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion, app.AppName);
                        string appsDirectoryPathAlternative = Path.Combine(folderPath, MsiAppInstaller.FolderDockToolsAlternative, ApplicationControllers.CurrentRevitVersion, app.AppName + " " + ApplicationControllers.CurrentRevitVersion);
                        if (Directory.Exists(appsDirectoryPath))
                        {
                            appsDirectory.Add(appsDirectoryPath);
                        }
                        if (Directory.Exists(appsDirectoryPathAlternative))
                        {
                            appsDirectory.Add(appsDirectoryPathAlternative);
                        }
                    }

                    string error = "";
                    // This call is made for the error text it sets; its return value is not used.
                    // A non-blank error shows a message and returns before any registry entry or
                    // folder is removed.
                    RegistryUtils.GetAppsRegistryKey(SettingsModel.User.GetRegistryHive(), app.RevitVersion, false, ref error);

                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        if (!string.IsNullOrWhiteSpace(app.AppName))
                        {
                            MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUninstallError", "Unexpected app's {0} uninstall error occurred:\n{1}"), app.AppName, error));
                        }
                        else
                        {
                            MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUnexpectedUninstallError", "Unexpected app uninstall error occurred:\n{0}"), error));
                        }
                        return;
                    }
                    else
                    {
                        UninstallAppController uninstaller = new UninstallAppController();
                        var deleteKeys = new List<string>() { app.AppGUID };
                        // These are the registry path segments below the hive, ending with the
                        // app's Revit version; deleteKeys names the app's own GUID key under that
                        // path.
                        var usedRootRegistryKeys = new List<string>()
                                           {
                                           RegistyConstants.Software,
                                           RegistyConstants.Owner,
                                           RegistyConstants.LauncherName,
                                           RegistyConstants.Apps,
                                           app.RevitVersion
                                           };
                        // Folders are removed only when the registry cleanup reports Completed, so
                        // a failed registry step leaves the files in place.
                        if (uninstaller.DeleteRegistryInformation(false, SettingsModel.User.InstallAppsInProgramData, deleteKeys, usedRootRegistryKeys) == InstallResult.Completed)
                        {
                            DeleteFolders(appsDirectory, true);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception here, including one thrown by DeleteFolders, is shown with the app
                // name when it is known.
                if (app != null && !string.IsNullOrWhiteSpace(app.AppName))
                {
                    MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUninstallError", "Unexpected app {0} uninstall error occurred:\n{1}"), app.AppName, e.Message));
                }
                else
                {
                    MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUnexpectedUninstallError", "Unexpected app uninstall error occurred:\n{0}"), e.Message));
                }
            }
        }

        /// <summary>
        /// Deletes each listed folder with all its contents and skips blank or missing paths. A
        /// delete failure propagates to the caller.
        /// </summary>
        public void DeleteFolders(List<string> foldersToDelete, bool showExceptionMessage)
        {
            if (foldersToDelete != null && foldersToDelete.Count > 0)
            {
                foreach (var folderToDelete in foldersToDelete)
                {
                    if (!string.IsNullOrWhiteSpace(folderToDelete) && Directory.Exists(folderToDelete))
                    {
                        Directory.Delete(folderToDelete, true);
                    }
                }
            }
        }
    }
}
