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
            string str;
            string str1 = "";
            try
            {
                object value = RegisterKey.GetValue(ValueName);
                if (value != null)
                {
                    str1 = value.ToString();
                }
                str = str1;
            }
            catch
            {
                str = "";
            }
            return str;
        }
        public static RegistryKey GetBaseRegisterKey(RegistryHive registryHive = RegistryHive.CurrentUser)
        {
            // Always opens the 64-bit view, so a 32-bit process still sees the same keys as a
            // 64-bit one.
            RegistryKey registryKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            return registryKey;
        }

        /// <summary>
        /// Walks SOFTWARE\Owner\Launcher\Apps\version\AppGuid one level at a time, and returns null
        /// at the first level that is missing when create is false.
        /// </summary>
        public static RegistryKey GetAppRegistryKey(RegistryHive registryHive, string revitVersion, string AppGuid, bool createIfNotExist)
        {
            RegistryKey registryKey;
            string str = "";
            using RegistryKey registryKey1 = RegistryUtils.GetBaseRegisterKey(registryHive);
            if (registryKey1 != null)
            {
                using RegistryKey registryKey2 = RegistryUtils.RetrieveCreateRegisterKey(registryKey1, RegistyConstants.Software, createIfNotExist, ref str);
                if (registryKey2 != null)
                {
                    using RegistryKey registryKey3 = RegistryUtils.RetrieveCreateRegisterKey(registryKey2, RegistyConstants.Owner, createIfNotExist, ref str);
                    if (registryKey3 != null)
                    {
                        using RegistryKey registryKey4 = RegistryUtils.RetrieveCreateRegisterKey(registryKey3, RegistyConstants.LauncherName, createIfNotExist, ref str);
                        if (registryKey4 != null)
                        {
                            using RegistryKey registryKey5 = RegistryUtils.RetrieveCreateRegisterKey(registryKey4, RegistyConstants.Apps, createIfNotExist, ref str);
                            if (registryKey5 != null)
                            {
                                using RegistryKey registryKey6 = RegistryUtils.RetrieveCreateRegisterKey(registryKey5, revitVersion, createIfNotExist, ref str);
                                if (registryKey6 != null)
                                {
                                    registryKey = RegistryUtils.RetrieveCreateRegisterKey(registryKey6, AppGuid, createIfNotExist, ref str);
                                    return registryKey;
                                }
                            }
                        }
                    }
                }
            }
            registryKey = null;
            return registryKey;
        }

        public static RegistryKey GetAppsRegistryKey(RegistryHive registryHive, string revitVersion, bool createIfNotExist, ref string errorMessage)
        {
            RegistryKey registryKey;
            using RegistryKey registryKey1 = RegistryUtils.GetBaseRegisterKey(registryHive);
            if (registryKey1 != null)
            {
                using RegistryKey registryKey2 = RegistryUtils.RetrieveCreateRegisterKey(registryKey1, RegistyConstants.Software, createIfNotExist, ref errorMessage);
                if (registryKey2 != null)
                {
                    using RegistryKey registryKey3 = RegistryUtils.RetrieveCreateRegisterKey(registryKey2, RegistyConstants.Owner, createIfNotExist, ref errorMessage);
                    if (registryKey3 != null)
                    {
                        using RegistryKey registryKey4 = RegistryUtils.RetrieveCreateRegisterKey(registryKey3, RegistyConstants.LauncherName, createIfNotExist, ref errorMessage);
                        if (registryKey4 != null)
                        {
                            using RegistryKey registryKey5 = RegistryUtils.RetrieveCreateRegisterKey(registryKey4, RegistyConstants.Apps, createIfNotExist, ref errorMessage);
                            if (registryKey5 != null)
                            {
                                RegistryKey registryKey6 = RegistryUtils.RetrieveCreateRegisterKey(registryKey5, revitVersion, createIfNotExist, ref errorMessage);
                                if (registryKey6 != null)
                                {
                                    registryKey = registryKey6;
                                    return registryKey;
                                }
                            }
                        }
                    }
                }
            }
            registryKey = null;
            return registryKey;
        }

        public static RegistryKey RetrieveCreateRegisterKey(RegistryKey BaseKey, string KeyName, bool create, ref string errorMessage)
        {
            RegistryKey registryKey;
            RegistryKey registryKey1 = null;
            try
            {
                // Opens the key for writing, so a key that is readable but not writable ends in
                // the catch and returns null.
                registryKey1 = BaseKey.OpenSubKey(KeyName, true);
                // Falls back to the mixed-case spelling of SOFTWARE.
                if (registryKey1 == null && KeyName == "SOFTWARE")
                {
                    registryKey1 = BaseKey.OpenSubKey("Software", true);
                }
                if (registryKey1 == null)
                {
                    if (create)
                    {
                        registryKey1 = BaseKey.CreateSubKey(KeyName);
                    }
                }
                registryKey = registryKey1;
            }
            catch (Exception exception)
            {
                try
                {
                    Tallenex.Logging.CommonMemLog.WriteLine(string.Concat("Retrieve create registry key.Error:\n", exception.Message));
                }
                catch
                {
                }
                errorMessage = exception.Message;
                registryKey = null;
            }
            return registryKey;
        }

        public static void CreateUpdateValueKey(RegistryKey BaseKey, string KeyName, string value)
        {
            BaseKey.SetValue(KeyName, value);
        }
    }
}
