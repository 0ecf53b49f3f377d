using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Ac.Mui;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Class helping with starting executable apps
    /// </summary>
    public static class LaunchFileUtils
    {
        #region Needed for LaunchExecutable from Temp. Path

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        #endregion

        /// <summary>
        /// Launches the executable from  the specified path on the disk.
        /// </summary>
        /// <param name="pathToExecutable">The path to executable.</param>
        public static void LaunchExecutableFromDisk(string pathToExecutable)
        {
            try
            {
                // A missing file produces a localized message naming the path instead of an
                // exception.
                if (File.Exists(pathToExecutable))
                {
                    Process.Start(pathToExecutable);
                }
                else
                {
                    //Show Error Message
                    MessageBoxUtils.ShowErrorMessage(string.Format(Localization.GetString("messageFileNotFound", "File:\n{0}\nwas not found"), pathToExecutable));
                }
            }
            catch (Exception ex)
            {
                // Start failures are reported to the user rather than rethrown.
                MessageBoxUtils.ShowErrorMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Finds the running process whose main module is the executable at the given path.
        /// </summary>
        /// <param name="pathToExecutable">The path to executable.</param>
        /// <returns></returns>
        private static Process FindActiveProcess(string pathToExecutable)
        {
            try
            {
                // A snapshot of the processes at this moment; processes started later are not
                // seen.
                Process[] activeProcesses = Process.GetProcesses();
                foreach (Process p in activeProcesses)
                {
                    // StartInfo is empty for processes started elsewhere; the main module names
                    // their file. Processes whose module cannot be read are skipped.
                    try
                    {
                        // An exact, case-sensitive string comparison, so the given path must be
                        // spelled the same way as the module path.
                        if (p != null && p.MainModule.FileName == pathToExecutable)
                        {
                            return p;
                        }
                    }
                    catch { }
                }
            }
            catch { }
            return null;
        }
    }
}
