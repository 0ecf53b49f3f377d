/*
 * Downloads app installers named by each AppDescription's InstallerUrl into the folder from
 * ApplicationControllers.GetTemporaryPath, using WebClient and, when Start.UseDefaultProxy is set,
 * the system proxy with the user's network credentials. DownloadApp starts one background download
 * and reports it through AppDownloaded from the completion handler. DownloadApps runs
 * DownloadAppTask for a whole list at once and raises AppsDownloaded with the apps whose file
 * landed on disk. DownloadAppsForUpdate calls DownloadAppSync for one app after another, drives
 * the Progress display and raises AppsDownloadedForUpdate. Progress percentages go into
 * InstalProgress, matched to an app through the download's user state or the shared
 * _appsForDownload list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Windows.Controls;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;
using Tallenex.Dock.Api;
using Tallenex.Dock.Api.Model;
using Ac.Gui.Forms;
using Ac.Mui;
using Tallenex.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock16.Utils;
using Dalsara.plus4revitDock16.Models;
using System.Windows;
using System.Windows.Forms;



namespace Dalsara.plus4revitDock16.Controllers.AppStore
{
    /// <summary>
    /// Results reach callers only through the three events, and each is skipped when nobody has
    /// subscribed, so handlers need to be attached before a download is started.
    /// </summary>
    public class AppDownloader
    {
        //Downloads an app
        public void DownloadApp (AppDescription app)
        {
            string tempFolder = ApplicationControllers.GetTemporaryPath();
            // Failures while preparing or starting the download are swallowed by the outer catch,
            // so the caller then gets neither an AppDownloaded event nor a message.
            try
            {
                using (WebClient wc = new WebClient())
                {
                    string url = app.InstallerUrl;
                    try
                    {
                        // The system default proxy for this URL is wrapped in a WebProxy with
                        // bypassOnLocal set to false, so local addresses also go through it, and
                        // the current user's network credentials are sent to it; an exception
                        // here, such as a malformed URL in new Uri, leaves the client with its own
                        // proxy setting.
                        if (Start.UseDefaultProxy)
                        {
                            if (!Object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), url))
                            {
                                var uri = WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                                WebProxy proxy = new WebProxy(uri, false);
                                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                                wc.Proxy = proxy;
                            }
                        }

                    }
                    //Do not throw excepetion if not valid address, try without proxy
                    catch { }

                    // CreateDirectory does nothing when the folder already exists, so repeated
                    // downloads reuse it.
                    Directory.CreateDirectory(tempFolder);
                    // The saved file takes the last segment of the URL, e.g. a URL ending in
                    // /Setup.msi is saved as Setup.msi, so two apps with the same file name
                    // overwrite each other.
                    string fileName = Path.GetFileName(url);
                    // Both handlers are attached before DownloadFileAsync so no progress or
                    // completion event is raised without them.
                    wc.DownloadFileCompleted += wc_DownloadFileCompleted;
                    wc.DownloadProgressChanged += wc_DownloadProgressChanged;
                    // The app is passed as the user token and comes back as UserState in both
                    // handlers, which is how they know which AppDescription the event belongs to.
                    wc.DownloadFileAsync(
                        // Param1 = Link of file
                        new System.Uri(url),
                        // Param2 = Path to save
                        tempFolder + fileName,
                        app
                    );
                }
            }
            //Do not throw if therre is problem with connection
            catch { }
        }

        //Downloads many apps in the same time
        public async void DownloadApps(List<AppDescription> apps)
        {
            // Because the method is async void the caller cannot await it; the outcome arrives
            // only through AppsDownloaded or a message. The shared list is emptied first so
            // progress events can no longer be matched to apps of an earlier batch.
            _appsForDownload = new List<AppDescription>();
            if (apps.IsNullOrEmptyIList())
                return;
            else
            {
                // RemoveAll edits the caller's list in place, dropping null entries and entries
                // with a blank InstallerUrl; a message is shown only when nothing is left after
                // that.
                apps.RemoveAll(x => x == null || String.IsNullOrWhiteSpace(x.InstallerUrl));
                if (apps.IsNullOrEmptyIList())
                {
                    ModalContentMessageBoxUtils.ShowMessage(Ac.Mui.Localization.GetString("messageNoValidUrlForApps", "No valid url for apps was found"));
                    return;
                }
            }

            string tempFolder = ApplicationControllers.GetTemporaryPath();
            try
            {

                Directory.CreateDirectory(tempFolder);


                if (Directory.Exists(tempFolder))
                {
                    // Published before the downloads start so wc_DownloadProgressChangedTask can
                    // find each app by its InstallerUrl while they run.
                    _appsForDownload = apps;
                    //Run async task for every to be downloaded app
                    var downloadTasks = apps.Select(x => this.DownloadAppTask(x, tempFolder)).ToList();

                    //Wait for completition of all tasks.
                    var downloadedApps = await Task.WhenAll(downloadTasks);
                    // WhenAll yields the same AppDescription objects in input order; only those
                    // whose InstallTempFilePath is set and points to an existing file are passed
                    // on, and AppsDownloaded is not raised when none qualify.
                    if(!downloadedApps.IsNullOrEmptyIList())
                    {
                        List<AppDescription> downloaded = new List<AppDescription>();
                        foreach(AppDescription d in downloadedApps)
                        {
                            if(!String.IsNullOrWhiteSpace(d.InstallTempFilePath)
                                && d.InstallTempFilePath.FileExists())
                            {
                                downloaded.Add(d);
                            }
                        }

                        if(!downloaded.IsNullOrEmptyIList() && AppsDownloaded != null)
                        {
                            AppsDownloaded(downloaded);
                        }


                    }
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(Ac.Mui.Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads"));

                }
            }
            catch (Exception e) 
            {
                // Any exception from creating the folder or from an awaited download ends here, so
                // no AppsDownloaded event follows it; e.Message is appended after the localized
                // texts.
                string message = string.Format(Ac.Mui.Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads")+ "\n" + Ac.Mui.Localization.GetString("labelErrorMessage", "Error message:")+ "\n{0}", e.Message);
                ModalContentMessageBoxUtils.ShowMessage(message);
            }

        }

        //Async task for single download
        public async Task<AppDescription> DownloadAppTask(AppDescription app, string tempFolder)
        {
            using (WebClient wc = new WebClient())
            {

                // The InstallerUrl is expected to be non-blank, which DownloadApps ensures by
                // filtering the list before calling this method.
                string url = app.InstallerUrl;
                try
                {
                    if (Start.UseDefaultProxy)
                    {
                        if (!Object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), url))
                        {
                            var uri = WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                            WebProxy proxy = new WebProxy(uri, false);
                            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                            wc.Proxy = proxy;
                        }
                    }

                }
                //Do not throw excepetion if not valid address, try to download without proxy
                catch { }

                string fileName = Path.GetFileName(url);
                wc.DownloadProgressChanged += wc_DownloadProgressChangedTask;
                // DownloadFileTaskAsync throws when the download fails, so the exception reaches
                // the awaiting DownloadApps and the path assignment below is skipped.
                await wc.DownloadFileTaskAsync(
                    // Param1 = Link of file
                    new System.Uri(url),
                    // Param2 = Path to save
                    tempFolder + fileName
                );
                // The path is recorded only when the file exists; otherwise InstallTempFilePath
                // keeps its earlier value, and in both cases the same AppDescription instance is
                // returned.
                string tempFilePath = Path.Combine(tempFolder, fileName);
                if (tempFilePath.FileExists())
                {
                    app.InstallTempFilePath = tempFilePath;
                }
            }
            return app;
        }

        /// <summary>
        /// UserState is the AppDescription given to DownloadFileAsync; any other state makes the
        /// cast null, and the resulting exception is ignored so progress reporting cannot break the
        /// download.
        /// </summary>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                (e.UserState as AppDescription).InstalProgress = e.ProgressPercentage;
            }
            catch { }
        }

        /// <summary>
        /// Set by DownloadApps to the batch being downloaded and read by
        /// wc_DownloadProgressChangedTask to match progress events to apps by URL.
        /// </summary>
        private List<AppDescription> _appsForDownload = new List<AppDescription>();
        private void wc_DownloadProgressChangedTask(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // The user state must be a TaskCompletionSource whose Task.AsyncState, as a
                // string, equals an app's InstallerUrl; Find takes the first match, so when two
                // apps share a URL only the first gets progress.
                var completionSource = e.UserState as System.Threading.Tasks.TaskCompletionSource<object>;
                if (completionSource != null)
                {
                    if (completionSource.Task != null)
                    {
                        if (completionSource.Task.AsyncState != null)
                        {
                            var downloadingApp = _appsForDownload.Find(x => x.InstallerUrl == completionSource.Task.AsyncState.ToString());       
                            
                            if (downloadingApp != null)
                                downloadingApp.InstalProgress = e.ProgressPercentage;
                        }
                    }
                }
            }
            catch { }
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                AppDescription app = e.UserState as AppDescription;
                // A failed download (the file may be left empty) is reported below, not installed.
                if (e.Error != null)
                {
                    // Rethrowing moves a failed download into the catch below, which shows
                    // e.Error's message instead of raising AppDownloaded.
                    throw e.Error;
                }
                // The save path is rebuilt from the temporary folder and the URL's last segment,
                // e.g. a URL ending in /Setup.msi gives the temporary folder combined with
                // Setup.msi, and handed to AppDownloaded with the app.
                string tempFolder = ApplicationControllers.GetTemporaryPath();
                string url = app.InstallerUrl;
                string fileName = Path.GetFileName(url);
                string tempFilePath = Path.Combine(tempFolder, fileName);

                if (AppDownloaded != null)
                {
                    AppDownloaded(app, tempFilePath);

                }
            }
            catch (Exception exc)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Ac.Mui.Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), exc.Message));
            }
        }

        /// <summary>
        /// Raised once per completed DownloadApp call with the app and the rebuilt installer path.
        /// </summary>
        public event Action<AppDescription, string> AppDownloaded;
        /// <summary>
        /// Raised by DownloadApps with the apps whose installer file exists on disk.
        /// </summary>
        public event Action<List<AppDescription>> AppsDownloaded;
        /// <summary>
        /// Raised by DownloadAppsForUpdate with the apps whose installer file exists on disk.
        /// </summary>
        public event Action<List<AppDescription>> AppsDownloadedForUpdate;
        /// <summary>
        /// Runs on the calling thread and blocks until every app has been tried in turn; the
        /// Progress display is only updated or hidden when it is already shown.
        /// </summary>
        public void DownloadAppsForUpdate(List<AppDescription> apps)
        {
            _appsForDownload = new List<AppDescription>();
            if (apps.IsNullOrEmptyIList())
                return;
            else
            {
                // Same in-place filtering as DownloadApps, but an empty result hides the Progress
                // display and shows a Windows Forms message box instead.
                apps.RemoveAll(x => x == null || String.IsNullOrWhiteSpace(x.InstallerUrl));
                if (apps.IsNullOrEmptyIList())
                {
                    if (Progress.IsShown)
                    {
                        Progress.Hide();
                    }
                    System.Windows.Forms.MessageBox.Show
                        (
                            Ac.Mui.Localization.GetString("messageNoValidUrlForApps", "No valid url for apps was found"),
                            Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"),
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Information
                        );
                    return;
                }
            }

            string tempFolder = ApplicationControllers.GetTemporaryPath();
            try
            {
                
                Directory.CreateDirectory(tempFolder);
                if (Directory.Exists(tempFolder))
                {
                    if (Progress.IsShown)
                    {
                        Progress.SetStatus(Ac.Mui.Localization.GetString("labelDownloadingAppsForUpdate", "Downloading apps for update..."));
                    }
                    List<AppDescription> downloadedAppsList = new List<AppDescription>();
                    foreach (AppDescription app in apps)
                    {
                        // Each app has its own try, so a failed download skips only that app and
                        // the loop goes on with the next.
                        try
                        {
                            if (Progress.IsShown)
                            {
                                Progress.SetComment(string.Format(Ac.Mui.Localization.GetString("labelDownloadingApp", "Downloading {0} for update"), app.AppName));
                            }
                            AppDescription downloadedApp = this.DownloadAppSync(app, tempFolder);
                            if(!String.IsNullOrWhiteSpace(downloadedApp.InstallTempFilePath) 
                                && downloadedApp.InstallTempFilePath.FileExists())
                            {
                                downloadedAppsList.Add(downloadedApp);
                            }

                        }
                        catch { }
                    }

                    if (Progress.IsShown)
                    {
                        // The per-app comment is cleared once the loop ends, whether or not any
                        // download succeeded.
                        Progress.SetComment("");
                    }

                    // When no app got a file, no event is raised and the Progress status still
                    // reads as downloading.
                    if (!downloadedAppsList.IsNullOrEmptyIList())
                    {
                        if (Progress.IsShown)
                        {
                            Progress.SetStatus(Ac.Mui.Localization.GetString("labelDownloadedAppsForUpdate", "Apps for update downloaded"));
                        }
                        if (AppsDownloadedForUpdate != null)
                            AppsDownloadedForUpdate(downloadedAppsList);
                    }
                }
                else
                {
                    if (Progress.IsShown)
                    {
                        Progress.Hide();
                    }
                    System.Windows.Forms.MessageBox.Show
                        (
                            Ac.Mui.Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads") ,
                            Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"), 
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error
                        );
                }
            }
            catch (Exception e)
            {
                // Any exception from creating the folder lands here; per-app download errors are
                // already caught inside the loop.
                string message = string.Format
                    (
                    Ac.Mui.Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads") +
                    "\n" + Ac.Mui.Localization.GetString("labelErrorMessage", "Error message:") +
                    "\n{0}", e.Message);
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                System.Windows.Forms.MessageBox.Show
                        (
                            message,
                            Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"),
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error
                        );
            }

        }

        /// <summary>
        /// Uses the same proxy setup and save path as DownloadAppTask, but DownloadFile blocks
        /// until done and throws on failure, which DownloadAppsForUpdate catches for each app.
        /// </summary>
        public AppDescription DownloadAppSync(AppDescription app, string tempFolder)
        {
            using (WebClient wc = new WebClient())
            {

                string url = app.InstallerUrl;
                try
                {
                    if (Start.UseDefaultProxy)
                    {
                        if (!Object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), url))
                        {
                            var uri = WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                            WebProxy proxy = new WebProxy(uri, false);
                            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                            wc.Proxy = proxy;
                        }
                    }

                }
                //Donot throw excepetion if not valid address, try to download without proxy
                catch { }

                string fileName = Path.GetFileName(url);
                wc.DownloadProgressChanged += wc_DownloadProgressChangedTask;
                wc.DownloadFile(
                    // Param1 = Link of file
                    new Uri(url),
                    // Param2 = Path to save
                    tempFolder + fileName
                );
                // As in DownloadAppTask, InstallTempFilePath is set only when the file exists, and
                // the passed-in instance is returned.
                string tempFilePath = Path.Combine(tempFolder, fileName);
                if (tempFilePath.FileExists())
                {
                    app.InstallTempFilePath = tempFilePath;
                }
            }
            return app;
        }

    }
}
