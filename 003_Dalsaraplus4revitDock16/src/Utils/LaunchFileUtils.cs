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
            catch { }
        }

        /// <summary>
        /// Determines whether this instance is process active at the specified path to executable.
        /// </summary>
        /// <param name="pathToExecutable">The path to executable.</param>
        /// <returns></returns>
        private static Process IsProcessActive(string pathToExecutable)
        {
            try
            {
                Process[] activeProcesses = Process.GetProcesses();
                foreach (Process p in activeProcesses)
                {
                    if (p != null && p.StartInfo != null && p.StartInfo.FileName == pathToExecutable)
                    {
                        return p;
                    }
                }
            }
            catch { }
            return null;
        }
    }
}
