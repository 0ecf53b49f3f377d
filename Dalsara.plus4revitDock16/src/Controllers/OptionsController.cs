/*
 * Reads and writes dock options held in the static SettingsModel.User object to the Windows
 * registry, under a key path of Software, owner, launcher name, Revit version and a final "Dock"
 * subkey, in either the current user or the local machine hive. GetDockSettingsKey opens or
 * creates that path, and every reader and writer goes through it. The read helpers turn stored
 * strings back into booleans or an UpdateAction, falling back to the value the model already holds
 * when a value is missing or unreadable. Booleans are written as their ToString text, which the
 * reader compares against "True". Most registry failures are swallowed, leaving existing values in
 * place.
 */
using Tallenex.Dock.AppRemover.Model;
using Tallenex.Dock.AppRemover.Utils;

using Dalsara.plus4revitDock16.Models;
using static Dalsara.plus4revitDock16.Views.Ribbon;

using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

using System;
using System.Windows;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// Class providing reading and writing of the dock options
    /// </summary>
    class OptionsController
    {
        /// <summary>
        /// Sets the toggle status of the ShowHideDock button from the startup setting
        /// </summary>
        internal static void SetOptions()
        {
            // The toggle is set to the opposite of the startup setting: Off when the dock runs on
            // Revit startup, On otherwise.
            if (SettingsModel.User.RunDockOnRevitStartup)
            {
                ShowHideDock.ToggleStatus = ToggleStatus.Off;
            }
            else
            {
                ShowHideDock.ToggleStatus = ToggleStatus.On;
            }
        }

        /// <summary>
        /// Retrieves the dock options from register settings
        /// </summary>
        internal static void RetrieveOptionsFromRegister()
        {
            using RegistryKey key = GetDockSettingsKey(true, RegistryHive.CurrentUser);

            // Each read passes the model's current value as the default, so a missing value leaves
            // the model unchanged. For example, if DockDefaultVisible is absent,
            // RunDockOnRevitStartup keeps its prior value. A null key from GetDockSettingsKey is
            // handled inside the helpers the same way.
            SettingsModel.User.RunDockOnRevitStartup = RetrieveBoolValue(key, "DockDefaultVisible", SettingsModel.User.RunDockOnRevitStartup);
            SettingsModel.User.UseNetworkLicences = RetrieveBoolValue(key, "UseNetworkLicences", SettingsModel.User.UseNetworkLicences);
            SettingsModel.User.InstallAppsInProgramData = RetrieveBoolValue(key, "InstallAppsInProgramData", SettingsModel.User.InstallAppsInProgramData);
            SettingsModel.User.StoreTabVisible = RetrieveBoolValue(key, "StoreTabVisible", SettingsModel.User.StoreTabVisible);
            SettingsModel.User.UpdateActionSetting = RetrieveEnumValue(key, "UpdateSettings", SettingsModel.User.UpdateActionSetting);


            // This runs after the current-user reads so that a local machine
            // InstallAppsInProgramData value, when present, replaces the one read from the current
            // user.
            RetrieveOptionsFromRegisterForLocalMachine();
        }

        private static void RetrieveOptionsFromRegisterForLocalMachine()
        {
            try
            {
                using RegistryKey key = GetDockSettingsKey(false, RegistryHive.LocalMachine);
                // The key is null when the local machine path could not be opened or created, in
                // which case the current-user value stays.
                if (key != null)
                {
                    SettingsModel.User.InstallAppsInProgramData = RetrieveBoolValue(key, "InstallAppsInProgramData", SettingsModel.User.InstallAppsInProgramData);
                }

            } catch { }


        }

        private static bool RetrieveBoolValue(RegistryKey BaseKey, string KeyName, bool defaultValue)
        {
            try
            {
                if (BaseKey != null)
                {
                    // The "NotFound" default separates an absent value from a present one. A value
                    // stored as a non-string kind fails the cast, and the catch returns the
                    // default.
                    string storedValue = (string)BaseKey.GetValue(KeyName, "NotFound");
                    if (storedValue != "NotFound")
                    {
                        // The comparison is exact and case-sensitive. "True" gives true, while any
                        // other present string, such as "False", "true" or "1", gives false.
                        if (storedValue == "True")
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return defaultValue;
                    }
                }
            }
            catch { }

            return defaultValue;
        }

        private static UpdateAction RetrieveEnumValue(RegistryKey BaseKey, string KeyName, UpdateAction defaultValue)
        {
            try
            {
                if (BaseKey != null)
                {
                    string value = (string)BaseKey.GetValue(KeyName, "NotFound");
                    if (value != "NotFound")
                    {
                        UpdateAction resultEnum = UpdateAction.Allow;
                        // A failed parse falls through to the final return of the default. For
                        // example, "Allow" parses to UpdateAction.Allow, and a numeric string is
                        // also accepted by Enum.TryParse.
                        if (Enum.TryParse(value, out resultEnum))
                        {
                            return resultEnum;
                        }
                    } else
                    {
                        return defaultValue;
                    }
                }
            } catch { }

            return defaultValue;
        }

        /// <summary>
        /// Writes the dock options to the current user and local machine registry
        /// </summary>
        internal static void WriteOptionsToRegister()
        {
            // InstallAppsInProgramData is not written to the current user here; it goes only to
            // the local machine hive below.
            RegistryKey key = GetDockSettingsKey(true, RegistryHive.CurrentUser);

            CreateUpdateValueKey(key, "DockDefaultVisible", SettingsModel.User.RunDockOnRevitStartup.ToString());
            CreateUpdateValueKey(key, "UseNetworkLicences", SettingsModel.User.UseNetworkLicences.ToString());
            CreateUpdateValueKey(key, "StoreTabVisible", SettingsModel.User.StoreTabVisible.ToString());
            CreateUpdateValueKey(key, "UpdateSettings", SettingsModel.User.UpdateActionSetting.ToString());

                try
                {
                    // A writable local machine key generally needs administrator rights. Without
                    // them the key comes back null and the value is skipped.
                    key = GetDockSettingsKey(true, RegistryHive.LocalMachine);
                    if (key != null)
                    {
                        CreateUpdateValueKey(key, "InstallAppsInProgramData", SettingsModel.User.InstallAppsInProgramData.ToString());
                    }
                }
                catch { }
        }

        /// <summary>
        /// The current user hive is tried first, and the method returns true after the first
        /// successful write. The local machine hive is only tried when the current-user key cannot
        /// be opened or the write throws. A null session just skips logging.
        /// </summary>
        internal static bool SetInstallAppsInProgramData(bool value, Session session)
        {
            try
            {
                RegistryKey key = null;

                try
                {
                    key = GetDockSettingsKey(true, RegistryHive.CurrentUser);
                    if (key != null)
                    {
                        CreateUpdateValueKey(key, "InstallAppsInProgramData", value.ToString());
                        return true;
                    } else
                    {
                        if (session != null)
                        {
                            session.Log("TOOlS4BIM DOCK : SetInstallAppsInProgramData : Could not access LocalUser registry.");
                        }
                    }
                }
                catch { }


                // This is reached only when the current-user write did not succeed.
                try
                {
                    using RegistryKey localMachineKey = GetDockSettingsKey(true, RegistryHive.LocalMachine);
                    if (localMachineKey != null)
                    {
                        CreateUpdateValueKey(localMachineKey, "InstallAppsInProgramData", value.ToString());
                        return true;
                    } else
                    {
                        if (session != null)
                        {
                            session.Log("TOOlS4BIM DOCK : SetInstallAppsInProgramData : Could not access LocalMachine registry. In order to change this settings - Administrator rights are required and installation must be \"Run As Administrator\".");
                        }
                    }
                    
                }
                catch { }

            }
            catch { }

            // False means neither hive could be written.
            return false;
        }

        /// <summary>
        /// Retrieves the dock settings key of the given registry hive, creating it if missing
        /// </summary>
        internal static RegistryKey GetDockSettingsKey(bool writable, RegistryHive registryHive = RegistryHive.CurrentUser)
        {
            // Each intermediate key is disposed as soon as its child is opened, and only the final
            // "Dock" key is returned, which the caller must dispose. A null at any level, or any
            // exception, yields null. Even when writable is false, missing subkeys are created by
            // RetrieveCreateRegisterKey.
            try
            {
                using RegistryKey baseKey = GetBaseRegisterKey(registryHive);

                if (baseKey != null)
                {
                    using RegistryKey softwareKey = RetrieveCreateRegisterKey(baseKey, RegistyConstants.Software, writable);

                    if (softwareKey != null)
                    {
                        using RegistryKey ownerKey = RetrieveCreateRegisterKey(softwareKey, RegistyConstants.Owner, writable);
                        if (ownerKey != null)
                        {
                            using RegistryKey launcherKey = RetrieveCreateRegisterKey(ownerKey, RegistyConstants.LauncherName, writable);
                            if (launcherKey != null)
                            {
                                using RegistryKey yearKey = RetrieveCreateRegisterKey(launcherKey, ConstantsModel.RevitVersion, writable);

                                if (yearKey != null)
                                {
                                    // The returned key outlives the disposed parents above it and
                                    // is owned by the caller.
                                    return RetrieveCreateRegisterKey(yearKey, "Dock", writable);
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            return null;
        }

        public static void SetLattestNewsDate(DateTime date)
        {
            try
            {
                using RegistryKey key = GetDockSettingsKey(true, RegistryHive.CurrentUser);
                // The date is stored with DateTime.ToString in the current culture, and
                // GetLattestNewsDate reads it back with DateTime.TryParse in the same culture.
                CreateUpdateValueKey(key, "LastNewsDate" , date.ToString());

            } catch { }
        }

        public static DateTime GetLattestNewsDate()
        {
            try
            {
                using RegistryKey key = GetDockSettingsKey(true, RegistryHive.CurrentUser);
                // The initial value is overwritten by TryParse. A missing or unparsable value, or
                // any exception, makes the method return the current time.
                DateTime result = DateTime.Now;
                if (DateTime.TryParse(RegistryUtils.RetrieveRegisterValue(key, "LastNewsDate"), out result))
                {
                    return result;
                }

            } catch { }

            return DateTime.Now;
        }

        /// <summary>
        /// Sets the UseNetworkLicences register value of the current user
        /// </summary>
        internal static void SetUseNetwork(bool useNetwork)
        {
            try
            {
                using RegistryKey key = GetDockSettingsKey(true, RegistryHive.CurrentUser);
                // Unlike the setters below, failures here are swallowed.
                CreateUpdateValueKey(key, "UseNetworkLicences", useNetwork.ToString());
            } catch { }
        }

        /// <summary>
        /// Sets the StoreTabVisible register value of the current user
        /// </summary>
        internal static void SetStoreTabVisible(bool value)
        {
            using RegistryKey key = GetDockSettingsKey(true, RegistryHive.CurrentUser);
            // No try surrounds this write, so registry errors reach the caller.
            CreateUpdateValueKey(key, "StoreTabVisible", value.ToString());
        }

        /// <summary>
        /// Sets the UpdateSettings register value of the current user
        /// </summary>
        internal static void SetUpdatePermissions(string value)
        {
            using RegistryKey key = GetDockSettingsKey(true, RegistryHive.CurrentUser);
            // The string is written as given. RetrieveEnumValue later uses it only if it parses as
            // an UpdateAction; otherwise the model keeps its value.
            CreateUpdateValueKey(key, "UpdateSettings", value);
        }

        /// <summary>
        /// Sets the DockDefaultVisible register value of the current user
        /// </summary>
        internal static void SetDockDefaultVisible(bool value)
        {
            using RegistryKey key = GetDockSettingsKey(true, RegistryHive.CurrentUser);
            // DockDefaultVisible is the registry name for the RunDockOnRevitStartup setting read
            // in RetrieveOptionsFromRegister.
            CreateUpdateValueKey(key, "DockDefaultVisible", value.ToString());
        }

        /// <summary>
        /// Retrieves the current RegistryKey in registry if exists, otherwise creates new
        /// </summary>
        /// <param name="BaseKey"></param>
        /// <param name="KeyName"></param>
        /// <param name="writable"></param>
        /// <returns>RegostryKey key</returns>
        private static RegistryKey RetrieveCreateRegisterKey(RegistryKey BaseKey, string KeyName, bool writable)
        {
            try
            {
                // OpenSubKey honours the writable flag. A key that has to be created by
                // CreateSubKey below is opened writable regardless of that flag.
                RegistryKey key = BaseKey.OpenSubKey(KeyName, writable);
                if (key != null)
                {
                    return key;
                }

                key = BaseKey.CreateSubKey(KeyName);
                return key;
            }
            catch { }

            // Any exception, such as lacking rights to create the subkey, returns null.
            return null;
        }

        /// <summary>
        /// Retrieves base key from the registry
        /// </summary>
        /// <returns>RegistryKey - if failed returns null</returns>
        private static RegistryKey GetBaseRegisterKey(RegistryHive registryHive = RegistryHive.CurrentUser)
        {
            try
            {
                // The exact string "64-bit" selects the 64-bit registry view. Any other value uses
                // the Default view, which follows the bitness of the running process.
                if (SettingsModel.Application.RevitBitVersion == "64-bit")
                {
                    return RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
                }
                else
                {
                    return RegistryKey.OpenBaseKey(registryHive, RegistryView.Default);
                }
            }
            catch { return null; }
        }

        internal static void CreateUpdateValueKey(RegistryKey BaseKey, string KeyName, string value)
        {
            // SetValue with a string stores a string value. BaseKey must be non-null and writable,
            // and no exception is caught here.
            BaseKey.SetValue(KeyName, value);
        }
    }
}
