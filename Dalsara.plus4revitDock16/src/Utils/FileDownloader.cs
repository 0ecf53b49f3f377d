using System;
using System.ComponentModel;
using System.Net;
using System.IO;
using Dalsara.plus4revitDock16.Models;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Utility class for dowloading files from the specified URL 
    /// </summary>
    /// <remarks>File will be downloaded in the Temporary directory</remarks>
    public class FileDownloader
    {
        /// <summary>
        /// Occurs when download is complete
        /// </summary>
        public AsyncCompletedEventHandler DownloadCompleated;

        /// <summary>
        /// Occurs when download progress changes, not awailable for FTP requests
        /// </summary>
        public DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        /// Downloads the specified file from the specified URL
        /// </summary>
        /// <param name="url">URL of the file</param>
        /// <param name="userToken">Token passed to handlers, the optional parameter. We can use URL as the token
        /// so we can we can later distinguish which file was downloaded</param>
        public void Download(string url,object userToken)
        {
            WebClient wc = new WebClient();
            // The target path is built by plain concatenation with the file name, so this path is
            // expected to end with a separator.
            string downloadPath=ApplicationControllers.GetTemporaryPath();
            try
            {
                

                Directory.CreateDirectory(downloadPath);

                // The file name is the last segment of the URL, e.g. ".../setup.exe" gives
                // "setup.exe". Two URLs with the same last segment save to the same file.
                string fileName = Path.GetFileName(url);

                
                // The handler fields are read now; assigning them after Download is called does
                // not affect this download. A null field attaches nothing.
                wc.DownloadFileCompleted += DownloadCompleated;
                wc.DownloadProgressChanged += DownloadProgressChanged;


                #region Take in to account possible default poroxy from web.config, FileDownloader_WebException eleiminator
                try
                {
                    // GetProxy returns the request address itself when no proxy applies, so only a
                    // different address is installed as the proxy.
                    if (Start.UseDefaultProxy && !object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), url)) 
                    {
                        Uri proxyaddress = WebRequest.DefaultWebProxy.GetProxy(new Uri(url));

                        WebProxy wp = new WebProxy(proxyaddress, false);
                        // The proxy is used with the current user's network credentials.
                        wp.Credentials = CredentialCache.DefaultNetworkCredentials;
                        wc.Proxy = wp;
                    }
                }
                catch { }
                #endregion

                // Returns at once and completes through the handlers. A failure thrown before the
                // download starts is swallowed and raises no completion event.
                wc.DownloadFileAsync(new Uri(url), downloadPath + fileName, userToken);
            }
            catch { }
        }
    }

    /// <summary>
    /// Downloads files tailored for dock update purposes
    /// </summary>
    public class DockFileDowloader : FileDownloader
    {
        /// <summary>
        /// Constructor for donwloading dock's update file from the specified URL 
        /// </summary>
        /// <param name="url"></param>
        public DockFileDowloader(string url)
        {
            string saveLocationPath = ApplicationControllers.GetTemporaryPath() + Path.GetFileName(url);

            // Handlers must be assigned before Download, which copies them onto the client.
            this.DownloadCompleated = new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
            this.DownloadProgressChanged = new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);

            ModalContentMessageBoxUtils.ShowProgressWaiting();
            
            // The URL doubles as the user token, so the completion handler can rebuild the saved
            // path from it.
            Download(url,url);

            //Show Progress window, Do not call close
            ModalContentMessageBoxUtils.ShowDowloadProgressBar();

        }


        #region DownloadCompleatedEvent Handlers
        /// <summary>
        /// Hanlder for Downloading progress status
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                (ModalContentMessageBoxUtils.modalContentPresenter.Content as ModalContentModel).InstalProgress = e.ProgressPercentage;
            }
            catch { }
        }

        /// <summary>
        /// Hanlder for Downloading completed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // On error or cancellation the partial file is never launched; only the window is
                // closed.
                if (e != null && (e.Error != null || e.Cancelled))
                {
                    if (e.Error != null && !String.IsNullOrWhiteSpace(e.Error.Message))
                    {
                        ModalContentMessageBoxUtils.ShowMessage(e.Error.Message);
                    }

                    //Close download window, the incomplete file is not started
                    ModalContentMessageBoxUtils.CloseWindow();
                    return;
                }

                // Rebuilds the same path Download used: temporary path plus the last URL segment
                // taken from the token.
                string updateFile = ApplicationControllers.GetTemporaryPath() + Path.GetFileName(e.UserState.ToString());

                LaunchFileUtils.LaunchExecutableFromDisk(updateFile);

                //Close download window
                ModalContentMessageBoxUtils.CloseWindow();
            }
            catch { }
        }
        #endregion
    }
}
