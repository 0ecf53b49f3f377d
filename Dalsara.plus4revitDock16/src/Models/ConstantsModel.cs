/*
 * Computes the tool's fixed identity and path values once, in the static constructor, and exposes
 * them through read-only properties. The constructor sets the program name, manufacturer and Guid,
 * and takes the Revit version from ApplicationControllers. It gets the assembly path and install
 * folder from HelperClass, then builds the default and per-user config file locations from them.
 * All of this runs on first access to any member, so CurrentRevitVersion is read at that moment.
 */
using System;

namespace Dalsara.plus4revitDock16.Models
{
    /// <summary>Contains toolwide constants and resources link that are the spine of all core app functionality</summary> 
    internal static class ConstantsModel
    {
        #region "FieldsFromCoreApp"
        private static string icProgramName;
        private static string icManufacturerName;
        private static string icRevitVersion;
        private static Guid icSmartRevitDockGuid;
        private static Uri icAssemblyPath;
        private static Uri icInstallFolder;
        private static Uri icDefaultUserConfig;
        private static Uri icUserConfig;
        #endregion
        static ConstantsModel()
        {
            icProgramName = "plus4revitDock";
            icManufacturerName = "DALSARA"; icRevitVersion = ApplicationControllers.CurrentRevitVersion;
            icSmartRevitDockGuid = new Guid("{3688F901-5DF7-4251-827B-47976FF5EF5A}");
            icAssemblyPath = Helpers.HelperClass.GetAssemblyPath();
            // GetInstallLocation reuses the assembly path cached by the previous call instead of
            // resolving it again.
            icInstallFolder = Helpers.HelperClass.GetInstallLocation();

            // Resolves against the install folder, which ends in a backslash, so the result stays
            // inside it; for example, C:\Addins\X\ gives C:\Addins\X\Config\DefaultUserConfig.xml.
            icDefaultUserConfig = new Uri(icInstallFolder, "Config\\DefaultUserConfig.xml");

            // Gives one user config per Revit version under roaming application data, as
            // ...\DALSARA\plus4revitDock\<version>\UserConfig.xml. ManufacturerName reads
            // icManufacturerName, so it must be assigned above this line.
            icUserConfig = new Uri(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                                   + "\\" + ManufacturerName + "\\" + icProgramName + "\\"
                                   + icRevitVersion + "\\UserConfig.xml");
        }
        #region "PropertiesFromCoreApp"
        internal static string ProgramName
        { get { return icProgramName; } }
        internal static string ManufacturerName
        { get { return icManufacturerName; } }
        internal static string RevitVersion
        { get { return icRevitVersion; } }
        internal static Uri AssemblyPath
        { get { return icAssemblyPath; } }
        internal static Uri InstallFolder
        { get { return icInstallFolder; } }
        internal static Uri DefaultUserConfig
        { get { return icDefaultUserConfig; } }
        internal static Uri UserConfig
        { get { return icUserConfig; } }
        internal static Guid SmartRevitDockGuid
        { get { return icSmartRevitDockGuid; } }
        #endregion
    }
}
