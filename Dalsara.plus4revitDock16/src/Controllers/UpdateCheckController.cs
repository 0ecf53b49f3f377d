/*
 * Decides whether a newer dock build exists by comparing the running assembly version with the
 * latest version passed to the constructor, and publishes the result through a property that
 * raises PropertyChanged. On request it downloads the installer asynchronously into the temporary
 * folder and runs it silently with msiexec. Progress, the end of the download and the installer
 * exit code are reported through three callbacks. The callbacks are stored in fields before the
 * download starts, because the WebClient event handlers read them later.
 */
using Tallenex.Dock.AppRemover.Utils;
using Ac.Mui;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Utils;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;

namespace Dalsara.plus4revitDock16.Controllers
{
    public class UpdateCheckController : INotifyPropertyChanged
    {
        private Models.AppStore.Dock currentDockVersion;
        private Models.AppStore.Dock lattestDockVersion;
        private bool isDockUpdateAvailable;
        private Action<int> downloadProgressChanged;
        private Action downloadCompleated;
        private Action<int> installCompleated;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setter raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool IsDockUpdateAvailable
        {
            get
            {
                return isDockUpdateAvailable;
            }
            set
            {
                isDockUpdateAvailable = value;
                this.OnPropertyChanged("IsDockUpdateAvailable");
            }
        }

        public UpdateCheckController(Models.AppStore.Dock lattestDockVersion)
        {
            // Any exception during setup leaves IsDockUpdateAvailable false and the object still
            // usable.
            try
            {
                currentDockVersion = new Models.AppStore.Dock();
                currentDockVersion.Version = AssemblyAttributeUtils.AssemblyVersion;
                this.lattestDockVersion = lattestDockVersion;
                CheckForDockUpdates();
            }
            catch
            {
            }
        }

        internal void CheckForDockUpdates()
        {
            if(lattestDockVersion != null)
            {
                Version latestVersion = null;
                Version currentVersion = null;
                // Both strings must parse, or nothing changes. Version compares each component as
                // a number: current 1.2.0 against latest 1.10.0 gives 2 < 10, so an update is
                // flagged even though plain text comparison would order them the other way.
                if (Version.TryParse(lattestDockVersion.Version, out latestVersion) && Version.TryParse(currentDockVersion.Version, out currentVersion))
                {
                    if (currentVersion.CompareTo(latestVersion) < 0)
                    {
                        // The flag is only ever set to true here; a later call never clears it.
                        this.IsDockUpdateAvailable = true;
                    }
                }
            }
        }

        Version GetCurrentVersion()
        {
            // Reads the Version value from the current-user Release key for the active Revit
            // version. Neither the key nor the value is checked, so a missing one reaches the
            // caller as an exception.
            RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(RegistryHive.CurrentUser);
            RegistryKey releaseKey = baseKey.OpenSubKey(@"SOFTWARE\DALSARA\plus4revitDock\" + ApplicationControllers.CurrentRevitVersion  + @"\Dock\Release");
            string version = releaseKey.GetValue("Version").ToString();
            return new Version(version);
        }

        public void DownloadAndInstallDockUpdate(Action<int> downloadProgressChanged, Action downloadCompleated, Action<int> installCompleated)
        {
            this.downloadCompleated = downloadCompleated;
            this.downloadProgressChanged = downloadProgressChanged;
            this.installCompleated = installCompleated;
            // Uses the installer URL of the latest version passed to the constructor.
            DownloadAndInstallDockUpdate(lattestDockVersion.InstallerUrl);
        }

        void DownloadAndInstallDockUpdate(string InstallerUrl)
        {
            WebClient wc = new WebClient();
            string tempDir = ApplicationControllers.GetTemporaryPath();

            try
            {
                Directory.CreateDirectory(tempDir);
                // The local file takes the last segment of the URL as its name and is saved
                // directly in the temporary folder.
                String filename = System.IO.Path.GetFileName(InstallerUrl);
                String localFile = tempDir + @"\" + filename;
                // The handlers are attached before the download starts, so no event is missed.
                wc.DownloadFileCompleted += wc_DownloadFileCompleted;
                wc.DownloadProgressChanged += wc_DownloadProgressChanged;

                //Use proxy server for downloading
                try
                {
                    if (Start.UseDefaultProxy)
                    {
                        // When the system proxy maps the URL to a different address, an explicit
                        // proxy with the default network credentials is set. If this lookup
                        // throws, the download goes ahead with the client's default settings.
                        if (!Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(InstallerUrl)), InstallerUrl))
                        {
                            Uri newUri = WebRequest.DefaultWebProxy.GetProxy(new Uri(InstallerUrl));
                            WebProxy wp = new WebProxy(newUri, false);
                            wp.Credentials = CredentialCache.DefaultNetworkCredentials;
                            wc.Proxy = wp;
                        }
                    }
                }
                catch
                {
                }
                // DownloadFileAsync returns at once. localFile is passed as the user state so the
                // completion handler knows which file to run, and download errors arrive in that
                // handler, not in the catch below.
                wc.DownloadFileAsync(new Uri(InstallerUrl), localFile, localFile);
            }
            catch (Exception ex)
            {
                MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        protected void OnPropertyChanged(string propertyName = null)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot leave null being invoked.
            PropertyChangedEventHandler temp = PropertyChanged;

            if (temp != null)
                temp(this, new PropertyChangedEventArgs(propertyName));
        }

        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                if (downloadProgressChanged != null)
                {
                    // ProgressPercentage runs from 0 to 100.
                    downloadProgressChanged(e.ProgressPercentage);
                }
            }
            catch
            {
            }
        }

        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // A failed or cancelled download is reported, and no installer runs on its file.
                if (e.Error != null || e.Cancelled)
                {
                    throw e.Error ?? new OperationCanceledException();
                }
                if (downloadCompleated != null)
                {
                    downloadCompleated();
                }
                // This is the path that was passed as user state to DownloadFileAsync.
                string localFile = e.UserState as string;
                using Process msiProc = new Process();
                msiProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                msiProc.StartInfo.FileName = "msiexec";
                msiProc.StartInfo.Verb = "runas";
				// /i installs the package, /qn shows no interface and /norestart stops an
				// automatic reboot; the runas verb asks Windows to start msiexec elevated.
				msiProc.StartInfo.Arguments = "/i \"" + localFile + "\" /norestart /qn" ;
                msiProc.Start();
                // Blocks the thread running this handler until msiexec exits, so installCompleated
                // receives the final exit code.
                msiProc.WaitForExit();

                if (installCompleated != null)
                {
                    installCompleated(msiProc.ExitCode);
                }
            }
            catch (Exception ex)
            {
                MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }
    }
}
