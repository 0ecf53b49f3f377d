/*
 * Static helpers for installed apps: reloading InstalledAppsModel.LoadedApps through a pluggable
 * reader, building icon paths from an AppConfig.xml location, reading XML element text and
 * registry values with empty-string fallbacks, and loading or resolving assemblies.
 */
using System;
using System.Linq;
using System.Xml;
using System.Reflection;
using Autodesk.Revit.UI;
using Ac.Mui;
using Tallenex.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock16.Utils;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using System.Media;
using Tallenex.Dock.Api.Model;
using Microsoft.Win32;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Controllers.RegisterApp;

namespace Dalsara.plus4revitDock16.Controllers
{
    class AppsController
    {
        public static int duplicateFactor = 1;

        private static IInstaledAppsReader _installedAppReader;
        /// <summary>
        /// Assigned from outside; while it is null, ReloadInstalledApps only empties the list.
        /// </summary>
        internal static IInstaledAppsReader InstalledAppReader 
        { 
            get
            {
                return _installedAppReader;
            }
            set
            {
                _installedAppReader = value;
            }
        }

        internal static void ReloadInstalledApps() 
        {
            try
            {
                // The list is cleared before the reader runs, so it stays empty when the reader is
                // missing or throws; any exception is swallowed.
                InstalledAppsModel.LoadedApps.Clear();
                LoadInstalledAppsModel();
            }
            catch(Exception e)
            {
            }
        }

        private static void LoadInstalledAppsModel()
        {
            if(AppsController.InstalledAppReader != null)
                AppsController.InstalledAppReader.LoadInstalledAppsModel();
        }

        static string RetrieveIconLocation(string AppConfigLocation, string IconFileName)
        {
            if (IconFileName == "")
                return "";
            // Strips the AppConfig.xml name from the config path and appends the icon file, e.g.
            // dir\AppConfig.xml with icon.png gives dir\icon.png.
            return AppConfigLocation.Replace("AppConfig.xml", "") + IconFileName;
        }

        public static string RetrieveXmlElementValue(XmlReader AppConfigReader, string ElementName)
        {
            if (AppConfigReader != null)
            {
                // Reads forward from the reader's current position and stops at the first matching
                // element, so later calls on the same reader only see what follows; a null reader
                // or no match gives an empty string.
                while (AppConfigReader.Read())
                {
                    if (AppConfigReader.NodeType == XmlNodeType.Element && AppConfigReader.Name == ElementName)
                    {
                        return AppConfigReader.ReadElementContentAsString();
                    }
                }
            }
            return "";
        }

        public static Assembly LoadAssembly(string AssemblyLocation)
        {
            return Assembly.LoadFrom(AssemblyLocation);
        }

        /// this is needed when a dll isn't loaded into the current context
        /// for example when a dll is located on a driver that is different from the driver that contains the assemly that loads the dll
        private static System.Reflection.Assembly CheckLoaded(object sender, System.ResolveEventArgs args)
        {
            // Matches the requested full name against assemblies already in the domain; returning
            // null lets resolution fail as it would without this handler.
            foreach (System.Reflection.Assembly ASM in System.AppDomain.CurrentDomain.GetAssemblies())
                if (ASM.FullName.Equals(args.Name)) return ASM;

            return null;
        }

        static string RetrieveRegisterValue(RegistryKey RegisterKey, string ValueName)
        {
            string ValueData = "";
            try
            {
                // GetValue returns null for a missing value, so ToString throws and the empty
                // default is returned; a null key ends the same way.
                ValueData = RegisterKey.GetValue(ValueName).ToString();
            }
            catch (Exception e)
            {

            }
            return ValueData;
        }
    }

    class AppStoreController
    {
    }
}
