/*
 * Holds the dock's user settings as static in-memory fields with defaults: run at Revit startup,
 * store tab shown, updates allowed, network licences off and per-user install. It also holds a
 * fixed bit-version string. InstallAppsInProgramData is the single switch behind both
 * GetRootFolderForInstall and GetRegistryHive, so files and registry entries are placed either
 * machine-wide or per user together. The class itself only keeps these values in memory.
 */
using System;
using Forms = System.Windows.Forms;
using Dalsara.plus4revitDock16.Properties;

namespace Dalsara.plus4revitDock16.Models
{
    /// <summary>Holds the user and application settings of the dock</summary> 
    public static class SettingsModel
    {
        /// <summary>User settings, such as startup behaviour, store tab visibility, update permissions and install location</summary> 
        public static class User
        {
            private static bool runDockOnRevitStartup = true;

            private static bool useNetworkLicences = false;

            public static bool UseNetworkLicences
            {
                get { return useNetworkLicences; }

                set { useNetworkLicences = value; }
            }

            internal static bool RunDockOnRevitStartup
            {
                get { return runDockOnRevitStartup; }

                set { runDockOnRevitStartup = value; }
            }

            private static bool storeTabVisible = true;

            internal static bool StoreTabVisible
            {

                get { return storeTabVisible; }

                set { storeTabVisible = value; }
            }

            private static UpdateAction updatePermissionsSetting = UpdateAction.Allow;

            /// <summary>
            /// The property name differs from its backing field; the default is Allow.
            /// </summary>
            internal static UpdateAction UpdateActionSetting
            {
                get { return updatePermissionsSetting; }
                set { updatePermissionsSetting = value; }
            }

            private static bool installAppsInProgramData = false;
            public static bool InstallAppsInProgramData
            {
                get { return installAppsInProgramData; }
                set { installAppsInProgramData = value; }
            }

            /// <summary>
            /// The options argument applies only to the per-user ApplicationData branch; the
            /// CommonApplicationData path is always requested without options. For example, passing
            /// Create affects only the roaming folder.
            /// </summary>
            public static string GetRootFolderForInstall(Environment.SpecialFolderOption options = Environment.SpecialFolderOption.None)
            {
                if (InstallAppsInProgramData)
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }
                else
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, options);
                }
            }

            /// <summary>
            /// Keep this in step with GetRootFolderForInstall: LocalMachine pairs with common
            /// application data, and CurrentUser with roaming application data.
            /// </summary>
            public static Microsoft.Win32.RegistryHive GetRegistryHive()
            {
                if (InstallAppsInProgramData)
                {
                    return Microsoft.Win32.RegistryHive.LocalMachine;
                }
                else
                {
                    return Microsoft.Win32.RegistryHive.CurrentUser;
                }
            }
        }

        /// <summary>Essential settings from this Revit Application as global built in user options</summary> 
        internal static class Application
        {
            /// <summary>
            /// A constant string; nothing is detected at runtime.
            /// </summary>
            internal static string RevitBitVersion
            { get { return "64-bit"; } }

        }

    }
}
