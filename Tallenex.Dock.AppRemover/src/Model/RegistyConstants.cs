/*
 * Supplies the registry path segments and the combined key path under which per-app uninstall keys
 * are deleted.
 */
namespace Tallenex.Dock.AppRemover.Model
{
    public static class RegistyConstants
    {
        public static string CurrentRevitVersion;

        public static string Software;

        public static string Owner;

        public static string LauncherName;

        public static string Apps;

        /// <summary>
        /// Built once from the segment fields, so later changes to those fields do not alter it.
        /// </summary>
        public static string PathToKeys;

        /// <summary>
        /// Runs before any field is first read, so PathToKeys is always set when used.
        /// </summary>
        static RegistyConstants()
        {
            RegistyConstants.CurrentRevitVersion = "2016";
            RegistyConstants.Software = "SOFTWARE";
            RegistyConstants.Owner = "DALSARA";
            RegistyConstants.LauncherName = "plus4revitDock";
            RegistyConstants.Apps = "Apps";
            // For example, SOFTWARE\DALSARA\plus4revitDock\Apps\2016.
            RegistyConstants.PathToKeys = string.Concat(new string[] { RegistyConstants.Software, "\\", RegistyConstants.Owner, "\\", RegistyConstants.LauncherName, "\\", RegistyConstants.Apps, "\\", RegistyConstants.CurrentRevitVersion });
        }
    }
}
