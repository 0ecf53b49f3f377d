/*
 * Wraps Microsoft.Win32 registry access: it opens a hive's 64-bit base key, walks or creates a
 * fixed chain of subkeys down to a version key or an app key, and reads or writes string values.
 * Both walkers open every level through RetrieveCreateRegisterKey and dispose each intermediate
 * key with using. They hand only the last key to the caller, who then owns it and must dispose it.
 * Lookups turn exceptions into null or an empty string, while CreateUpdateValueKey lets them
 * propagate.
 */
using Tallenex.Dock.AppRemover.Model;
using Microsoft.Win32;
using System;

namespace Tallenex.Dock.AppRemover.Utils
{
    public static class RegistryUtils
    {
        /// <summary>
        /// Returns an empty string when the value is missing or cannot be read.
        /// </summary>
        public static string RetrieveRegisterValue(RegistryKey RegisterKey, string ValueName)
        {
            // A null value, a missing value and any exception, including one from a null
            // RegisterKey, all end as this empty string.
            string text = "";
            try
            {
                object value = RegisterKey.GetValue(ValueName);
                if (value != null)
                {
                    // Non-string values are converted with ToString, so a DWORD of 5 comes back as
                    // "5".
                    text = value.ToString();
                }
            }
            catch
            {
                text = "";
            }
            return text;
        }
        /// <summary>
        /// Defaults to CurrentUser; the caller disposes the returned base key, as every caller here
        /// does with using.
        /// </summary>
        public static RegistryKey GetBaseRegisterKey(RegistryHive registryHive = RegistryHive.CurrentUser)
        {
            // Always opens the 64-bit view, so a 32-bit process still sees the same keys as a
            // 64-bit one.
            return RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
        }

        /// <summary>
        /// Walks SOFTWARE\Owner\Launcher\Apps\version\AppGuid one level at a time, and returns null
        /// at the first level that is missing when create is false.
        /// </summary>
        public static RegistryKey GetAppRegistryKey(RegistryHive registryHive, string revitVersion, string AppGuid, bool createIfNotExist)
        {
            // Errors from the walk are written here and then dropped, so callers of this overload
            // learn only that null came back.
            string errorMessage = "";
            using RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(registryHive);
            if (baseKey != null)
            {
                using RegistryKey softwareKey = RegistryUtils.RetrieveCreateRegisterKey(baseKey, RegistyConstants.Software, createIfNotExist, ref errorMessage);
                if (softwareKey != null)
                {
                    using RegistryKey ownerKey = RegistryUtils.RetrieveCreateRegisterKey(softwareKey, RegistyConstants.Owner, createIfNotExist, ref errorMessage);
                    if (ownerKey != null)
                    {
                        using RegistryKey launcherKey = RegistryUtils.RetrieveCreateRegisterKey(ownerKey, RegistyConstants.LauncherName, createIfNotExist, ref errorMessage);
                        if (launcherKey != null)
                        {
                            using RegistryKey appsKey = RegistryUtils.RetrieveCreateRegisterKey(launcherKey, RegistyConstants.Apps, createIfNotExist, ref errorMessage);
                            if (appsKey != null)
                            {
                                using RegistryKey versionKey = RegistryUtils.RetrieveCreateRegisterKey(appsKey, revitVersion, createIfNotExist, ref errorMessage);
                                if (versionKey != null)
                                {
                                    // Not wrapped in using: the app key is returned open for
                                    // writing, and the caller must dispose it.
                                    return RegistryUtils.RetrieveCreateRegisterKey(versionKey, AppGuid, createIfNotExist, ref errorMessage);
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Stops one level above GetAppRegistryKey. errorMessage changes only when a step throws; a
        /// level that is simply missing with createIfNotExist false returns null and leaves
        /// errorMessage as passed in.
        /// </summary>
        public static RegistryKey GetAppsRegistryKey(RegistryHive registryHive, string revitVersion, bool createIfNotExist, ref string errorMessage)
        {
            using RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(registryHive);
            if (baseKey != null)
            {
                using RegistryKey softwareKey = RegistryUtils.RetrieveCreateRegisterKey(baseKey, RegistyConstants.Software, createIfNotExist, ref errorMessage);
                if (softwareKey != null)
                {
                    using RegistryKey ownerKey = RegistryUtils.RetrieveCreateRegisterKey(softwareKey, RegistyConstants.Owner, createIfNotExist, ref errorMessage);
                    if (ownerKey != null)
                    {
                        using RegistryKey launcherKey = RegistryUtils.RetrieveCreateRegisterKey(ownerKey, RegistyConstants.LauncherName, createIfNotExist, ref errorMessage);
                        if (launcherKey != null)
                        {
                            using RegistryKey appsKey = RegistryUtils.RetrieveCreateRegisterKey(launcherKey, RegistyConstants.Apps, createIfNotExist, ref errorMessage);
                            if (appsKey != null)
                            {
                                // Held without using because it is the returned key.
                                RegistryKey versionKey = RegistryUtils.RetrieveCreateRegisterKey(appsKey, revitVersion, createIfNotExist, ref errorMessage);
                                if (versionKey != null)
                                {
                                    return versionKey;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the existing writable subkey, or a newly created one when create is true, or
        /// null when the key is absent and create is false, or null with errorMessage set after an
        /// exception.
        /// </summary>
        public static RegistryKey RetrieveCreateRegisterKey(RegistryKey BaseKey, string KeyName, bool create, ref string errorMessage)
        {
            RegistryKey subKey = null;
            try
            {
                // Opens the key for writing, so a key that is readable but not writable ends in
                // the catch and returns null.
                subKey = BaseKey.OpenSubKey(KeyName, true);
                // Falls back to the mixed-case spelling of SOFTWARE.
                if (subKey == null && KeyName == "SOFTWARE")
                {
                    subKey = BaseKey.OpenSubKey("Software", true);
                }
                if (subKey == null)
                {
                    if (create)
                    {
                        // CreateSubKey needs write access on BaseKey; when that is denied it
                        // throws into the catch below.
                        subKey = BaseKey.CreateSubKey(KeyName);
                    }
                }
                return subKey;
            }
            catch (Exception exception)
            {
                try
                {
                    // Wrapped in its own try so a logging failure cannot stop the null return.
                    Tallenex.Logging.CommonMemLog.WriteLine(string.Concat("Retrieve create registry key.Error:\n", exception.Message));
                }
                catch
                {
                }
                errorMessage = exception.Message;
                return null;
            }
        }

        /// <summary>
        /// A string value is stored as REG_SZ, replacing any existing value of that name. BaseKey
        /// must be open for writing, for example from RetrieveCreateRegisterKey, or SetValue
        /// throws, and nothing here catches it.
        /// </summary>
        public static void CreateUpdateValueKey(RegistryKey BaseKey, string KeyName, string value)
        {
            BaseKey.SetValue(KeyName, value);
        }
    }
}
