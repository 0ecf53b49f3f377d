// System.Windows has a Localization class too: in this project the plain name means this one.
global using Localization = Ac.Mui.Localization;
using System.Globalization;
using Dalsara.plus4revitDock16.Resources.Dalsara.plus4revitDock16;

namespace Ac.Mui
{
    /// <summary>
    /// Looks texts up in the dock's MuiResource for Language (a two-letter code); a key with no
    /// text there gives the caller's default, or the key itself.
    /// </summary>
    public static class Localization
    {
        public static string Language { get; set; }

        public static string GetString(string key)
        {
            return GetString(key, key);
        }

        public static string GetString(string key, string defaultValue)
        {
            try
            {
                CultureInfo culture = string.IsNullOrWhiteSpace(Language) ? CultureInfo.CurrentUICulture : new CultureInfo(Language);
                return PelreLia_Tools4BimDock_MuiResource.ResourceManager.GetString(key, culture) ?? defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
