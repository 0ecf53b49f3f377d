/*
 * Removes an installed app's traces using a recorded InstallInfo: the files it copied, any of its
 * root folders left empty, and its registry keys. A constructor fills the shared Info field, and
 * UninstallApp then runs file deletion, empty-folder cleanup and registry cleanup in that order,
 * each working from lists held in Info. Failures are logged through CommonMemLog, and folder and
 * registry failures are also recorded in ErrorMessage. A separate static method prunes an app's
 * other version folders, keeping one product version.
 */
using Tallenex.Dock.AppRemover.Model;
using Tallenex.Dock.AppRemover.Model.Install;
using Tallenex.Dock.AppRemover.Utils;
using Tallenex.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Tallenex.Dock.AppRemover.Controllers
{
    public class UninstallAppController
    {
        /// <summary>
        /// Source of the file, folder and registry lists; when null, UninstallApp does nothing.
        /// </summary>
        public InstallInfo Info;
        /// <summary>
        /// Formatted message of the latest folder or registry failure that was not ignored.
        /// </summary>
        private string ErrorMessage;
        public UninstallAppController() 
        {
        }

        /// <summary>
        /// Tries the uninstall info file first, and uses LookupForInfo on the version folder only
        /// if loading yields null and the folder is not blank; Info can still end up null.
        /// </summary>
        public UninstallAppController(string pathToUninstallInfo, string installedAppVersionFolder) 
        {
            Info = InstallInfo.Load(pathToUninstallInfo, true, out _);
            if (Info == null && !string.IsNullOrWhiteSpace(installedAppVersionFolder))
            {
                Info = InstallInfo.LookupForInfo(installedAppVersionFolder);
            }
        }

        public UninstallAppController(InstallInfo installInfo)
        {
            Info = installInfo;
        }

        /// <summary>
        /// Files go first so the folders that held them can be empty when the folder pass checks
        /// them, and registry keys go last. With ignoreErrors false, the folder and registry steps
        /// each stop at their first failure.
        /// </summary>
        public void UninstallApp(List<string> foldersToDelete, bool localMachineMode)
        {
            if (Info != null)
            {
                bool ignoreErrors = false;
                DeleteCopiedFiles();
                DeleteUsedRootFolders(ignoreErrors);
                DeleteRegistryInformation(ignoreErrors, localMachineMode, Info.AddedRegistryKeys, Info.UsedRootRegistryKeys);
                CommonMemLog.WriteLine(".UnInstall() completing.");
            }
        }

        /// <summary>
        /// Each file is handled on its own: missing files are skipped silently, and a failed delete
        /// is logged without stopping the loop.
        /// </summary>
        private void DeleteCopiedFiles()
        {
            foreach (string copiedFile in Info.CopiedFiles)
            {
                try
                {
                    if (File.Exists(copiedFile))
                    {
                        File.Delete(copiedFile);
                        CommonMemLog.WriteLine(string.Concat(".DeleteCopiedFiles() deleted file '", copiedFile, "'."));
                    }
                }
                catch (Exception exception)
                {
                    CommonMemLog.WriteLine(string.Concat(".DeleteCopiedFiles() failed to delete file '", copiedFile, "'."));
                    CommonMemLog.WriteLine(string.Concat(".DeleteCopiedFiles() exception ", exception.ToString(), "."));
                }
            }
        }

        /// <summary>
        /// Roots are processed in list order, and the first non-Completed result is returned,
        /// leaving later roots untouched.
        /// </summary>
        private InstallResult DeleteUsedRootFolders(bool ignoreErrors)
        {
            CommonMemLog.WriteLine(string.Concat(".DeleteUsedRootFolders('", ignoreErrors, "')."));
            foreach (string usedRootFolder in Info.UsedRootFolders)
            {
                InstallResult installResult = DeleteEmptyFolders(usedRootFolder, ignoreErrors);
                if (installResult != InstallResult.Completed)
                {
                    return installResult;
                }
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Subfolders are processed before the folder itself, so a folder holding only empty
        /// subfolders is empty by the time it is checked. Example: under R, with R\a\b empty and
        /// R\c holding a file, b and then a are deleted, c is kept, and R is kept because c
        /// remains.
        /// </summary>
        private InstallResult DeleteEmptyFolders(string path, bool ignoreErrors)
        {
            CommonMemLog.WriteLine(string.Concat(".DeleteEmptyFolders('", path, "','", ignoreErrors, "')."));
            try
            {
                if (Directory.Exists(path))
                {
                    string[] directories = Directory.GetDirectories(path);
                    for (int i = 0; i < directories.Length; i++)
                    {
                        // A subfolder failure is passed straight up, skipping the remaining
                        // siblings and the current folder.
                        InstallResult installResult = DeleteEmptyFolders(directories[i], ignoreErrors);
                        if (installResult != InstallResult.Completed)
                        {
                            return installResult;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // When errors are ignored, an enumeration failure falls through to the delete
                // attempt below.
                if (!ignoreErrors)
                {
                    ErrorMessage = string.Format("Error deleting file - {0} . Error message - {1}", path, exception.Message);
                    return InstallResult.Failed;
                }
            }
            try
            {
                // The non-recursive Delete only ever removes a folder with no files and no
                // subfolders.
                if (Directory.Exists(path) && Directory.GetFiles(path).Length == 0 && Directory.GetDirectories(path).Length == 0)
                {
                    Directory.Delete(path, false);
                    CommonMemLog.WriteLine(string.Concat(".DeleteEmptyFolders() deleted folder '", path, "'."));
                }
            }
            catch (Exception exception)
            {
                CommonMemLog.WriteLine(string.Concat(".DeleteEmptyFolders() failed to delete folder '", path, "'."));
                CommonMemLog.WriteLine(string.Concat(".DeleteEmptyFolders() exception ", exception.ToString(), "."));
                if (!ignoreErrors)
                {
                    ErrorMessage = string.Format("Error deleting file - {0} . Error message - {1}", path, exception.Message);
                    return InstallResult.Failed;
                }
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// deleteKeys are taken relative to RegistyConstants.PathToKeys in the hive that
        /// localMachineMode selects, while usedRootRegistryKeys are relative to the hive root.
        /// Failed is returned at the first error only when ignoreErrors is false.
        /// </summary>
        public InstallResult DeleteRegistryInformation(bool ignoreErrors, bool localMachineMode, List<string> deleteKeys, List<string> usedRootRegistryKeys)
        {
            CommonMemLog.WriteLine(string.Concat(".DeleteRegistryInformation('", ignoreErrors, "')."));
            using RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(localMachineMode ? RegistryHive.LocalMachine : RegistryHive.CurrentUser);
            if (deleteKeys != null && deleteKeys.Count > 0)
            {
                foreach (string deleteKey in deleteKeys)
                {
                    string keyPath = string.Concat(RegistyConstants.PathToKeys, "\\", deleteKey);
                    try
                    {
                        using RegistryKey existingKey = baseKey.OpenSubKey(keyPath);
                        // Keys that no longer exist are skipped, so they never count as failures.
                        if (existingKey != null)
                        {
                            baseKey.DeleteSubKeyTree(keyPath);
                            CommonMemLog.WriteLine(string.Concat(".DeleteRegistryInformation() deleted key '", keyPath, "'."));
                        }
                    }
                    catch (Exception exception)
                    {
                        // Ignored failures are not logged, and the loop moves on to the next key.
                        if (!ignoreErrors)
                        {
                            CommonMemLog.WriteLine(string.Concat(".DeleteRegistryInformation() failed to delete registry key '", keyPath, "'."));
                            CommonMemLog.WriteLine(string.Concat(".DeleteRegistryInformation() exception ", exception.ToString(), "."));
                            ErrorMessage = string.Format("Error deleting registry key - {0} . Error message - {1}", keyPath, exception.Message);
                            return InstallResult.Failed;
                        }
                    }
                }
            }
            if (usedRootRegistryKeys != null && usedRootRegistryKeys.Count > 0)
            {
                // usedRootRegistryKeys form one nested path. Each pass of the while loop rebuilds
                // the path from its first segment, deletes the shallowest existing key that has no
                // subkeys, and resets rootKeyPath to start over. A pass that deletes nothing
                // leaves rootKeyPath non-empty, which ends the loop. Example with A, B and C
                // nested and C childless: pass 1 deletes A\B\C, pass 2 deletes A\B, pass 3 deletes
                // A, and pass 4 finds nothing and stops.
                string rootKeyPath = "";
                while (string.IsNullOrEmpty(rootKeyPath))
                {
                    foreach (string usedRootRegistryKey in usedRootRegistryKeys)
                    {
                        // On Windows, Path.Combine joins with a backslash, which is also the
                        // registry path separator.
                        rootKeyPath = Path.Combine(rootKeyPath, usedRootRegistryKey);
                        using RegistryKey rootKey = baseKey.OpenSubKey(rootKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
                        if (rootKey != null && rootKey.SubKeyCount == 0)
                        {
                            try
                            {
                                // Only the subkey count is checked, so a key is deleted even if it
                                // still holds values.
                                baseKey.DeleteSubKeyTree(rootKeyPath);
                                rootKeyPath = "";
                                break;
                            }
                            catch (Exception exception)
                            {
                                // An ignored failure leaves rootKeyPath set, so the walk goes
                                // deeper and the pass can still end the loop.
                                if (!ignoreErrors)
                                {
                                    CommonMemLog.WriteLine(string.Concat(".DeleteRegistryInformation() failed to delete registry key '", rootKeyPath, "'."));
                                    CommonMemLog.WriteLine(string.Concat(".DeleteRegistryInformation() exception ", exception.ToString(), "."));
                                    ErrorMessage = string.Format("Error deleting registry key - {0} . Error message - {1}", rootKeyPath, exception.Message);
                                    return InstallResult.Failed;
                                }
                            }
                        }
                    }
                }
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Keeps only the productVersion folder under rootFolder\toolsFolder\revitVersion\appName,
        /// then optionally clears the app's folder in the toolFolderAlternative tree. Every
        /// exception is swallowed, so failures are never reported.
        /// </summary>
        public static void GetOlderVersionFoldersAndRemove(string rootFolder, string toolsFolder, string revitVersion, string appName, string productVersion, string toolFolderAlternative)
        {
            try
            {
                string appFolder = Path.Combine(rootFolder, toolsFolder, revitVersion, appName);
                if (Directory.Exists(appFolder))
                {
                    string[] directories = Directory.GetDirectories(appFolder);
                    // Pruning needs more than one version folder, so a lone folder is kept even if
                    // its name differs. Example: with 1.0, 1.2 and 1.3 and productVersion 1.3,
                    // only 1.3 remains.
                    if (directories != null && directories.Length > 1)
                    {
                        foreach (string versionFolder in directories)
                        {
                            // A folder that fails to delete is skipped, and the rest are still
                            // tried.
                            try
                            {
                                DirectoryInfo directoryInfo = new DirectoryInfo(versionFolder);
                                if (directoryInfo != null)
                                {
                                    string name = directoryInfo.Name;
                                    // The name match is an exact, case-sensitive comparison, and
                                    // every other folder is deleted with all its content.
                                    if (name != productVersion && Directory.Exists(versionFolder))
                                    {
                                        Directory.Delete(versionFolder, true);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(toolFolderAlternative))
                    {
                        try
                        {
                            string alternativeFolder = Path.Combine(rootFolder, toolFolderAlternative);
                            if (Directory.Exists(alternativeFolder))
                            {
                                string[] alternativeSubfolders = Directory.GetDirectories(alternativeFolder);
                                if (alternativeSubfolders != null && alternativeSubfolders.Length > 0)
                                {
                                    string alternativeAppFolder = Path.Combine(alternativeFolder, revitVersion, appName);
                                    if (Directory.Exists(alternativeAppFolder))
                                    {
                                        // This Delete overload removes only an empty folder, so an
                                        // app folder with content stays and the exception is
                                        // swallowed.
                                        Directory.Delete(alternativeAppFolder);
                                    }
                                }
                                else
                                {
                                    // With no subfolders, the alternative root itself is removed,
                                    // again only if it holds no files.
                                    Directory.Delete(alternativeFolder);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
