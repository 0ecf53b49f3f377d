/*
 * Installs add-in apps packaged as Windows Installer files: an external MsiExtractor.exe unpacks
 * each package into a folder named after the app and its version, and the add-in manifests found
 * there are then registered. Every path runs in the same order. It reads ProductName and
 * ProductVersion from the package to build the destination, runs the extractor and waits for it,
 * scans the destination for .addin files, finds each manifest's assembly, reads it into an app
 * object and hands that to a registrar. The static entry points create the reader and registrar,
 * report failures in dialogs and raise the static events. The list-based methods pass all packages
 * to one extractor run, and the last region reports only to an installer session log.
 */
using Tallenex.Dock.Api.Interfaces;
using Tallenex.Dock.Api.Model;
using Tallenex.Dock.Api.Model.Apps;
using Ac.Gui.Forms;
using Ac.Mui;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Utils;
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// Each instance holds at most one package path. The static methods create an instance and
    /// supply a ReadAppFromDtxController and a RegisterAppToRegistryController. After the instance
    /// method returns, they raise the matching static event. The events and folder names are
    /// static, so every caller in the process shares them.
    /// </summary>
    public class MsiAppInstaller : IAppinstaller
    {

        /// <summary>
        /// Path segment placed between the user's install root and the host version in every
        /// destination built below. Changing it moves both where the four install paths extract and
        /// where they look for manifests.
        /// </summary>
        public static string FolderDockTools = "TOOLS 4 BIM";
        public static string FolderDockToolsAlternative = "Dock_Apps";

        #region Events
        /// <summary>
        /// Raised by the static InstallApp after extraction and registration have been attempted,
        /// with the description that was passed in. The event carries no sign of whether
        /// registration succeeded.
        /// </summary>
        public static event Action<AppDescription> AppInstalled;
        /// <summary>
        /// Raised by the static InstallApps with the whole input list. This includes entries whose
        /// package file was missing or whose manifests did not register.
        /// </summary>
        public static event Action<List<AppDescription>> AppsInstalled;
        /// <summary>
        /// Raised by the static InstallAppsForUpdate with only the apps that were read and
        /// registered, and only when that list is non-empty.
        /// </summary>
        public static event Action<List<SmartRevitAppBase>> AppsUpdateInstalled;
        #endregion

        /// <summary>
        /// Only set by the one-argument constructor.
        /// </summary>
        private string fullPathToMSI = "";

        #region Constructor
        /// <summary>
        /// Used by the list-based installs, which take each package path from
        /// AppDescription.InstallTempFilePath rather than from the field.
        /// </summary>
        public MsiAppInstaller()
        {
        }

        /// <summary>
        /// The three-parameter InstallApp reads the stored path for the product name, the product
        /// version and the extractor argument, so an instance must be built with this constructor
        /// before that method is called.
        /// </summary>
        public MsiAppInstaller(string fullPathToMSI)
        {
            this.fullPathToMSI = fullPathToMSI;
        }
        #endregion

        #region Install TOOLS 4 BIM Verion
        /// <summary>
        /// Installs one package if it exists on disk, then raises AppInstalled and deletes the
        /// package file. The instance InstallApp catches and reports its own errors, so the event
        /// still fires and the file is still deleted when nothing was registered.
        /// </summary>
        public static void InstallApp(AppDescription app, string fullPathToMSI)
        {
            try
            {
                if (System.IO.File.Exists(fullPathToMSI))
                {
                    MsiAppInstaller msiApp = new MsiAppInstaller(fullPathToMSI);
                    msiApp.InstallApp(app, new ReadAppFromDtxController(), new RegisterAppToRegistryController());

                    if (AppInstalled != null)
                    {
                        AppInstalled(app);
                    }
                    // Deletion comes after the event, so handlers still find the package file on
                    // disk. A handler that throws jumps to the catch below and the file is kept.
                    IOUtils.DeleteFile(fullPathToMSI);
                }
                else
                {
                    // A missing file is only reported: no event is raised and nothing is deleted.
                    ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageInstallationFileNotFound", "Installation file:\n{0},\nwas not found"), fullPathToMSI));
                }
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Extracts this instance's package and registers the first manifest whose assembly can be
        /// read. The destination is root, FolderDockTools, host version, folder name and product
        /// version. For example, name "MyTool" with ProductVersion "2.1.0" ends in
        /// ...\MyTool\2.1.0. Failures are shown as messages and never thrown to the caller.
        /// </summary>
        public void InstallApp(AppDescription appD, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController)
        {
            try
            {
                Process p = new Process();

                // The description's name wins. The package's ProductName is read only when that
                // name is null, empty or whitespace. If that read fails as well, the folder name
                // becomes ".".
                string appFolderName = appD.AppName;

                if (string.IsNullOrWhiteSpace(appFolderName))
                {
                    appFolderName = GetAppName(this.fullPathToMSI);
                }

                // GetPropertyFromMSI returns "." on any failure, so an unreadable version puts the
                // files straight into the app folder. Path.Combine(..., "MyTool", ".") resolves to
                // ...\MyTool.
                string appProductVersion = GetProductVersion(this.fullPathToMSI);

                string finalLocation = System.IO.Path.Combine(
                    SettingsModel.User.GetRootFolderForInstall(),
                    FolderDockTools,
                    ApplicationControllers.CurrentRevitVersion,
                    appFolderName,
                    appProductVersion
                    );

                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "MsiExtractor.exe";
                // The extractor takes the package and the destination as two quoted arguments,
                // which keeps paths containing spaces in one piece each.
                p.StartInfo.Arguments = "\"" + this.fullPathToMSI + "\" \"" + finalLocation + "\"";
                // runas is the shell verb for starting a process elevated.
                p.StartInfo.Verb = "runas";
                p.Start();
                // Blocks the calling thread until the extractor exits, because the manifest scan
                // below needs the extracted files. The exit code is not read. If no destination
                // folder was created, Directory.GetFiles throws and the outer catch shows the
                // unexpected-error message.
                p.WaitForExit();

                // Manifests are searched in every subfolder of the destination, not only its top
                // level.
                string[] files = Directory.GetFiles(finalLocation, "*.addin", SearchOption.AllDirectories);
                if (files != null && files.Count() > 0)
                {
                    // Each manifest has its own try, so a failing manifest is reported and the
                    // next one is tried. The break ends the loop once one app has been registered.
                    foreach (var item in files)
                    {
                        try
                        {
                            using XmlReader reader = XmlReader.Create(item);

                            // Only the file name of the Assembly element's value is kept:
                            // "bin\MyTool.dll" becomes "MyTool.dll", and a value with no backslash
                            // is used as is. That name is then searched for anywhere under the
                            // manifest's folder.
                            string assemblyFileName = AppsController.RetrieveXmlElementValue(reader, "Assembly").Split('\\').Last();
                            string parentDir = Path.GetDirectoryName(item);
                            string[] parentDirFiles = Directory.GetFiles(parentDir, assemblyFileName, SearchOption.AllDirectories);
                            if (parentDirFiles != null && parentDirFiles.Length > 0)
                            {
                                // Sorting by full path length puts the shortest path first, which
                                // picks the shallowest copy when the assembly exists in several
                                // subfolders. For example, ...\MyTool.dll is chosen over
                                // ...\old\MyTool.dll. OrderBy is stable, so paths of equal length
                                // keep the order GetFiles returned.
                                parentDirFiles = parentDirFiles.OrderBy(x => x.Length).ToArray();

                                // A null result means the assembly could not be read as an app.
                                // The loop then moves on to the next manifest without a message.
                                var app = appReaderController.ReadApp(appD, parentDirFiles[0]);
                                if (app != null)
                                {
                                    // The package's version replaces whatever the reader filled
                                    // in, so the registered version matches the folder the files
                                    // were extracted to.
                                    app.Version = appProductVersion;
                                    appRegisterController.RegisterApp(app);
                                    break;
                                }
                            }
                            else
                            {
                                // The message uses the resolved folder name, which may come from
                                // the package rather than from the description.
                                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appFolderName, assemblyFileName));
                            }

                        }
                        catch (Exception ex)
                        {
                            ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                        }
                    }
                }
                else
                {
                    // Reached when the destination exists but holds no .addin file at any depth.
                    ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appFolderName, finalLocation));
                }
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));

            }
        }

        /// <summary>
        /// Needs a non-empty list with at least one existing package file. The whole list is then
        /// passed on, including entries whose file is absent. Unlike the single install, this
        /// method deletes no package files.
        /// </summary>
        public static void InstallApps(List<AppDescription> apps)
        {
            try
            {
                if (CollectionUtils.IsNullOrEmptyIList(apps) == false && apps.Any(x => InputOutputUtils.FileExists(x.InstallTempFilePath)))
                {
                    MsiAppInstaller msiApp = new MsiAppInstaller();
                    msiApp.InstallApps(apps, new ReadAppFromDtxController(), new RegisterAppToRegistryController());

                    if (AppsInstalled != null)
                    {
                        AppsInstalled(apps);
                    }
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"));
                }
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Update variant that keeps the shared Progress display informed and shows standard
        /// MessageBox dialogs rather than ModalContentMessageBoxUtils. Each failure path here hides
        /// Progress before its dialog.
        /// </summary>
        public static void InstallAppsForUpdate(List<AppDescription> apps)
        {
            try
            {
                if (CollectionUtils.IsNullOrEmptyIList(apps) == false && apps.Any(x => InputOutputUtils.FileExists(x.InstallTempFilePath)))
                {
                    // Every Progress call is guarded by IsShown, so these installs also run when
                    // no progress display is open.
                    if(Progress.IsShown)
                    {
                        Progress.SetStatus(Localization.GetString("labelInstallingdAppsForUpdate", "Installing apps for update"));
                    }
                    MsiAppInstaller msiApp = new MsiAppInstaller();
                    var installedApps = msiApp.InstallAppsForUpdate(apps, new ReadAppFromDtxController(), new RegisterAppToRegistryController());

                    // The event is skipped when nothing was registered, so subscribers never
                    // receive an empty list.
                    if(CollectionUtils.IsNullOrEmptyIList(installedApps) == false && AppsUpdateInstalled != null)
                    {
                        AppsUpdateInstalled(installedApps);
                    }
                }
                else
                {
                    if (Progress.IsShown)
                    {
                        Progress.Hide();
                    }

                    MessageBox.Show(Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"),
                        Localization.GetString("labelTOOLS4BIMDock"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }

                MessageBox.Show(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message),
                    Localization.GetString("labelTOOLS4BIMDock"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Batch install: all packages are extracted by a single extractor run, then each app's
        /// destination is scanned and its manifests are registered. The first loop must run before
        /// the second, because it stores each destination in InstallPathFinal and the second loop
        /// reads it from there.
        /// </summary>
        public void InstallApps(List<AppDescription> apps, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController)
        {
            try
            {
                Process p = new Process();

                foreach (var app in apps)
                {
                    string appFolderName = app.AppName;

                    if (string.IsNullOrWhiteSpace(appFolderName))
                    {
                        appFolderName = GetAppName(app.InstallTempFilePath);
                    }

                    string appProductVersion = GetProductVersion(app.InstallTempFilePath);

                    string finalLocation = System.IO.Path.Combine(
                        SettingsModel.User.GetRootFolderForInstall(),
                        FolderDockTools,
                        ApplicationControllers.CurrentRevitVersion,
                        appFolderName,
                        appProductVersion
                        );

                    // Each app adds one quoted package and destination pair, so two apps give
                    // "a.msi" "...\A\1.0" "b.msi" "...\B\2.0". The first pair is assigned rather
                    // than appended, so the string has no leading space.
                    if (string.IsNullOrWhiteSpace(p.StartInfo.Arguments))
                    {
                        p.StartInfo.Arguments = "\"" + app.InstallTempFilePath + "\" \"" + finalLocation + "\"";
                    }
                    else
                    {
                        p.StartInfo.Arguments += " \"" + app.InstallTempFilePath + "\" \"" + finalLocation + "\"";
                    }

                    // Written back onto the description, so callers can read each destination
                    // after the method returns.
                    app.InstallPathFinal = finalLocation;
                }

                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "MsiExtractor.exe";
                p.StartInfo.Verb = "runas";
                p.Start();
                // One wait covers all packages, so scanning starts only after the single extractor
                // process has exited.
                p.WaitForExit();

                if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                {
                    foreach (var selectedApp in apps)
                    {
                        if (selectedApp != null)
                        {
                            // The name is resolved again here, in the same way as in the first
                            // loop, and is used only in messages.
                            string appName = selectedApp.AppName;

                            if (string.IsNullOrWhiteSpace(appName))
                            {
                                appName = GetAppName(selectedApp.InstallTempFilePath);
                            }

                            // A folder that was never created is reported below as holding no
                            // manifest, and the remaining apps go on.
                            string[] files = Directory.Exists(selectedApp.InstallPathFinal) ? Directory.GetFiles(selectedApp.InstallPathFinal, "*.addin", SearchOption.AllDirectories) : null;
                            if (files != null && files.Count() > 0)
                            {
                                try
                                {
                                    foreach (var item in files)
                                    {
                                        using XmlReader reader = XmlReader.Create(item);

                                        string assemblyFileName = AppsController.RetrieveXmlElementValue(reader, "Assembly").Split('\\').Last();
                                        string parentDir = Path.GetDirectoryName(item);
                                        string[] parentDirFiles = Directory.GetFiles(parentDir, assemblyFileName, SearchOption.AllDirectories);
                                        if (parentDirFiles != null && parentDirFiles.Length > 0)
                                        {
                                            string dllAssemblyPath = parentDirFiles.OrderBy(x => x.Length).First();

                                            // Every manifest with a matching, readable assembly is
                                            // registered.
                                            var app = appReaderController.ReadApp(selectedApp, dllAssemblyPath);
                                            if (app != null)
                                            {
                                                // The version is the last segment of the
                                                // destination, which is the product version read
                                                // before extraction. For ...\MyTool\2.1.0 it is
                                                // "2.1.0", and it is "." when the version could not
                                                // be read.
                                                app.Version = Path.GetFileName(selectedApp.InstallPathFinal);

                                                appRegisterController.RegisterApp(app);
                                            }
                                        }
                                        else
                                        {
                                            ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, assemblyFileName));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                                    // An error in one manifest skips the rest of this app's
                                    // manifests only. Later apps are still registered.
                                    continue;
                                }
                            }
                            else
                            {
                                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, selectedApp.InstallPathFinal));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Same flow as the batch InstallApps, but it also shows the current app in Progress and
        /// returns the apps that were registered. After an outer exception, the list collected so
        /// far is still returned, so callers can receive a partial result.
        /// </summary>
        public List<SmartRevitAppBase> InstallAppsForUpdate(List<AppDescription> apps, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController)
        {
            List<SmartRevitAppBase> installedApps = new List<SmartRevitAppBase>();
            try
            {
                Process p = new Process();

                foreach (var app in apps)
                {
                    string appFolderName = app.AppName;

                    if (string.IsNullOrWhiteSpace(appFolderName))
                    {
                        appFolderName = GetAppName(app.InstallTempFilePath);
                    }

                    string appProductVersion = GetProductVersion(app.InstallTempFilePath);

                    string finalLocation = System.IO.Path.Combine(
                        SettingsModel.User.GetRootFolderForInstall(),
                        FolderDockTools,
                        ApplicationControllers.CurrentRevitVersion,
                        appFolderName,
                        appProductVersion
                        );

                    if (string.IsNullOrWhiteSpace(p.StartInfo.Arguments))
                    {
                        p.StartInfo.Arguments = "\"" + app.InstallTempFilePath + "\" \"" + finalLocation + "\"";
                    }
                    else
                    {
                        p.StartInfo.Arguments += " \"" + app.InstallTempFilePath + "\" \"" + finalLocation + "\"";
                    }

                    app.InstallPathFinal = finalLocation;
                }

                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "MsiExtractor.exe";
                p.StartInfo.Verb = "runas";
                p.Start();
                p.WaitForExit();

                if (CollectionUtils.IsNullOrEmptyIList(apps) == false)
                {
                    foreach (var selectedApp in apps)
                    {
                        if (selectedApp != null)
                        {
                            string appName = selectedApp.AppName;

                            if (string.IsNullOrWhiteSpace(appName))
                            {
                                appName = GetAppName(selectedApp.InstallTempFilePath);
                            }

                            // Shows which app is being processed. Once any error path below has
                            // hidden Progress, IsShown is false and later apps run without
                            // comments.
                            if (Progress.IsShown)
                            {
                                Progress.SetComment(string.Format(Localization.GetString("labelInstallingApp", "Installing {0} app"), appName));
                            }

                            string[] files = Directory.Exists(selectedApp.InstallPathFinal) ? Directory.GetFiles(selectedApp.InstallPathFinal, "*.addin", SearchOption.AllDirectories) : null;
                            if (files != null && files.Count() > 0)
                            {
                                try
                                {
                                    foreach (var item in files)
                                    {
                                        using XmlReader reader = XmlReader.Create(item);

                                        string assemblyFileName = AppsController.RetrieveXmlElementValue(reader, "Assembly").Split('\\').Last();
                                        string parentDir = Path.GetDirectoryName(item);
                                        string[] parentDirFiles = Directory.GetFiles(parentDir, assemblyFileName, SearchOption.AllDirectories);
                                        if (parentDirFiles != null && parentDirFiles.Length > 0)
                                        {
                                            string dllAssemblyPath = parentDirFiles.OrderBy(x => x.Length).First();

                                            var app = appReaderController.ReadApp(selectedApp, dllAssemblyPath);
                                            if (app != null)
                                            {
                                                app.Version = Path.GetFileName(selectedApp.InstallPathFinal);

                                                appRegisterController.RegisterApp(app);

                                                // Added only after RegisterApp returns, so a
                                                // registration that throws leaves the app out of the
                                                // result.
                                                installedApps.Add(app);
                                            }
                                        }
                                        else
                                        {
                                            if (Progress.IsShown)
                                            {
                                                Progress.Hide();
                                            }

                                            MessageBox.Show(string.Format(Localization.GetString("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, assemblyFileName),
                                                Localization.GetString("labelTOOLS4BIMDock"),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (Progress.IsShown)
                                    {
                                        Progress.Hide();
                                    }

                                    MessageBox.Show(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message),
                                        Localization.GetString("labelTOOLS4BIMDock"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Asterisk);

                                    // As in InstallApps, only this app's remaining manifests are
                                    // skipped.
                                    continue;
                                }
                            }
                            else
                            {
                                if (Progress.IsShown)
                                {
                                    Progress.Hide();
                                }

                                MessageBox.Show(string.Format(Localization.GetString("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, selectedApp.InstallPathFinal),
                                        Localization.GetString("labelTOOLS4BIMDock"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Asterisk);
                            }
                        }
                    }

                    // Clears the per-app comment after the loop, but only if no error path has
                    // hidden Progress.
                    if (Progress.IsShown)
                    {
                        Progress.SetComment("");
                    }
                }
            }
            catch (Exception ex)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }

                MessageBox.Show(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message), 
                    Localization.GetString("labelTOOLS4BIMDock"), 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Asterisk);
            }

            return installedApps;
        }
        #endregion

        #region Common Methods
        /// <summary>
        /// Returns "." rather than null or an exception when the package cannot be read.
        /// </summary>
        private static string GetAppName(string fullPathtoMSi)
        {
            return GetPropertyFromMSI(fullPathtoMSi, "ProductName");
        }

        private static string GetProductVersion(string fullPathtoMSi)
        {
            return GetPropertyFromMSI(fullPathtoMSi, "ProductVersion");
        }

        /// <summary>
        /// Opens the package database read-only and reads one row of its Property table. Every
        /// exception is swallowed, so the "." default comes back when the file cannot be opened,
        /// the query fails or the property is absent. Callers use the result directly as a path
        /// segment.
        /// </summary>
        private static string GetPropertyFromMSI(string fullPathtoMSi, string propertyName)
        {
            string propertyValue = ".";

            try
            {
                using (Database msiDatabase = new Database(fullPathtoMSi, DatabaseOpenMode.ReadOnly))
                {
                    // In this class the property name is always one of the fixed names ProductName
                    // and ProductVersion.
                    string query = string.Format("SELECT Value FROM Property WHERE Property='{0}'", propertyName);
                    using Microsoft.Deployment.WindowsInstaller.View productView = msiDatabase.OpenView(query);

                    productView.Execute();

                    // Only the first matching row is read. A null record leaves the "." default in
                    // place.
                    Record record = productView.Fetch();
                    if (record != null)
                    { 
                        propertyValue = record.GetString(1);
                    }
                }
            }
            catch { }

            return propertyValue;
        }
        #endregion
        #region Install TOOLS Package.CONT Verion

        /// <summary>
        /// Entry point for an installer session. It scans the top level of the folder for .xml
        /// files and runs the first one that deserializes to InstallOptions, passing the session
        /// and the file path to ProceedOptions. All output goes to the session log; with a null
        /// session, failures pass silently.
        /// </summary>
        public static void InstallAppsFromMsiFilesInFolder(Session session, string folder)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(folder) && Directory.Exists(folder))
                {
                    // Only the folder itself is searched, not its subfolders. When several files
                    // are valid, the order GetFiles returns decides which one is used.
                    string[] files = Directory.GetFiles(folder, "*.xml");

                    if (files != null && files.Length > 0)
                    {
                        foreach (var file in files)
                        {
                            if (session != null)
                            {
                                session.Log($"TOOlS4BIM DOCK : Trying to read installation configuration file:{file}");
                            }

                            try
                            {
                                var installConfig = XmlSerializerUtils.DeserializeXmlFromPath(typeof(InstallOptions), file) as InstallOptions;

                                if (installConfig != null)
                                {
                                    installConfig.ProceedOptions(session, file);

                                    // Only one configuration file is applied; the files after it
                                    // are not read.
                                    break;
                                }

                                // Reached when deserialization returns null; the next .xml file is
                                // then tried.
                                if (session != null)
                                {
                                    session.Log($"ERROR : Could not open installation configuration file {file}");
                                }
                            }
                            catch (Exception ex)
                            {
                                if (session != null)
                                {
                                    session.Log($"ERROR : Could not open installation configuration file {file}. Error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (session != null)
                    {
                        session.Log($"ERROR : Installation call directory '{folder}' could not be found");
                    }
                }
            }
            catch (Exception ex)
            {
                if (session != null)
                {
                    session.Log($"ERROR : Installing additional apps error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                }
            }
        }

        /// <summary>
        /// Session variant of the batch install. Here App.FinalLocation holds the package path, not
        /// a destination. Destinations are kept in a local list of app and destination pairs rather
        /// than written back. Assemblies are read with ReadAppForDeployment, and the visibility
        /// flags come from each App entry.
        /// </summary>
        public void InstallApps(List<App> appsMsiFiles, ReadAppFromDtxController appReaderController, RegisterAppToRegistryController appRegisterController, Session session = null)
        {
            try
            {
                var allMsiInstallPath = new List<Tuple<App, string>>();
                string arguments = "";

                foreach (var app in appsMsiFiles)
                {
                    try
                    {
                        // The folder name always comes from the package's ProductName. A space
                        // plus the host version from ApplicationControllers.CurrentRevitVersion is
                        // removed: "MyTool 2024" with version "2024" becomes "MyTool". Replace
                        // removes every occurrence, so "A 2024 B 2024" becomes "A B".
                        string appFolderName = GetAppName(app.FinalLocation);

                        if(appFolderName.EndsWith(" " + ApplicationControllers.CurrentRevitVersion))
                        {
                            appFolderName = appFolderName.Replace(" " + ApplicationControllers.CurrentRevitVersion, "");
                        }

                        string appProductVersion = GetProductVersion(app.FinalLocation);

                        string finalLocation = System.IO.Path.Combine(
                            SettingsModel.User.GetRootFolderForInstall(),
                            FolderDockTools,
                            ApplicationControllers.CurrentRevitVersion,
                            appFolderName,
                            appProductVersion
                            );

                        if (string.IsNullOrWhiteSpace(arguments))
                        {
                            arguments = "\"" + app.FinalLocation + "\" \"" + finalLocation + "\"";
                        }
                        else
                        {
                            arguments += " \"" + app.FinalLocation + "\" \"" + finalLocation + "\"";
                        }

                        allMsiInstallPath.Add(new Tuple<App, string>(app, finalLocation));
                    }
                    catch (Exception ex)
                    {
                        // An app that fails here is left out of both the argument string and the
                        // pair list, so it is neither extracted nor scanned.
                        if (session != null)
                        {
                            session.Log($"ERROR : Preparing app {app.FinalLocation} error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                        }
                    }
                }

                // The extractor starts only when at least one app was prepared. An empty list, or
                // one where every preparation failed, ends here without a process.
                if (CollectionUtils.IsNullOrEmptyIList(allMsiInstallPath) == false)
                {
                    Process p = new Process();

                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "MsiExtractor.exe";
                    if (session != null)
                    {
                        session.Log($"TOOlS4BIM DOCK : Starting extraction process {p.StartInfo.FileName}");
                    }
                    p.StartInfo.Arguments = arguments;
                    p.StartInfo.Verb = "runas";
                    p.Start();
                    p.WaitForExit();

                    if (session != null)
                    {
                        session.Log($"TOOlS4BIM DOCK : Extraction process completed");
                    }

                    if (CollectionUtils.IsNullOrEmptyIList(allMsiInstallPath) == false)
                    {
                        foreach (var item in allMsiInstallPath)
                        {
                            try
                            {
                                if (session != null)
                                {
                                    session.Log($"TOOlS4BIM DOCK : Analyzing app directory : {item.Item2}");
                                }

                                // A missing folder is logged, and the next app goes on.
                                if (Directory.Exists(item.Item2))
                                {
                                    if (session != null)
                                    {
                                        session.Log($"TOOlS4BIM DOCK : App directory exist: {item.Item2}");
                                    }

                                    string[] files = Directory.GetFiles(item.Item2, "*.addin", SearchOption.AllDirectories);
                                    if (files != null && files.Count() > 0)
                                    {
                                        try
                                        {
                                            foreach (var file in files)
                                            {
                                                if (session != null)
                                                {
                                                    session.Log($"TOOlS4BIM DOCK : App Addin file found: {file}");
                                                }

                                                using XmlReader reader = XmlReader.Create(file);

                                                string assemblyFileName = AppsController.RetrieveXmlElementValue(reader, "Assembly").Split('\\').Last();
                                                string parentDir = Path.GetDirectoryName(file);
                                                string[] parentDirFiles = Directory.GetFiles(parentDir, assemblyFileName, SearchOption.AllDirectories);

                                                if (parentDirFiles != null && parentDirFiles.Length > 0)
                                                {
                                                    string dllAssemblyPath = parentDirFiles.OrderBy(x => x.Length).First();

                                                    if (session != null)
                                                    {
                                                        session.Log($"TOOlS4BIM DOCK : Reading app data: {dllAssemblyPath}");
                                                    }

                                                    var app = appReaderController.ReadAppForDeployment(dllAssemblyPath, session);

                                                    if (app != null)
                                                    {
                                                        // The version comes from the destination's last
                                                        // segment and the visibility flags from the
                                                        // configuration entry, replacing what
                                                        // ReadAppForDeployment returned.
                                                        app.Version = Path.GetFileName(item.Item2);
                                                        app.IsVisibleInAppWindow = item.Item1.IncludeInFavoriteToolsTab;
                                                        app.IsVisibleInRevitRibbon = item.Item1.IncludeInRibbonMenu;

                                                        if (session != null)
                                                        {
                                                            session.Log($"TOOlS4BIM DOCK : Registering app {app.AppName}");
                                                        }

                                                        // Hands the session to the registrar before each
                                                        // registration. One registrar serves every app in
                                                        // this call, so the assignment is repeated each
                                                        // time.
                                                        appRegisterController.session = session;
                                                        appRegisterController.RegisterApp(app);
                                                    }
                                                    else
                                                    {
                                                        if (session != null)
                                                        {
                                                            session.Log($"TOOlS4BIM DOCK : App could not be read {item.Item1.FinalLocation}");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (session != null)
                                                    {
                                                        session.Log($"TOOlS4BIM DOCK : Application's \"{item.Item1.File}\" install error.\nAssembly file \"{assemblyFileName}\" was not found.");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            if (session != null)
                                            {
                                                session.Log($"ERROR : Installing additional apps error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                                            }

                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (session != null)
                                        {
                                            session.Log($"ERROR : Extracted app:\n{item.Item1.File},\n'addin' file was not found in:\n{item.Item2}");
                                        }
                                    }
                                }
                                else
                                {
                                    if (session != null)
                                    {
                                        session.Log($"ERROR : Extracted app:\n{item.Item1.File},\nfiles were not found in:\n{item.Item2}");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                if (session != null)
                                {
                                    session.Log($"ERROR : Installing additional apps error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (session != null)
                {
                    session.Log($"ERROR : Installing additional apps error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                }
            }
        }

        #endregion
    }
}
