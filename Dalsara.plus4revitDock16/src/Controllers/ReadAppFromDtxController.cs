using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Tallenex.Dock.Api.Interfaces;
using Tallenex.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock16.Models;
using Microsoft.Deployment.WindowsInstaller;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// Reads an installed app from its main assembly and from the .addin manifest that names that
    /// assembly (searched in the assembly's folder and then in each folder above it).
    /// </summary>
    public class ReadAppFromDtxController : IReadAppFromDisk
    {
        /// <summary>
        /// Revit puts a panel in this tab when the app creates it without a tab of its own.
        /// </summary>
        private const string AddInsTabName = "Add-Ins";

        /// <summary>
        /// Fills the given app (a SmartRevitAppBase is filled in place, any other description is
        /// copied, keeping an installed tool's visibility flags) with the assembly's location, name
        /// and version; a blank Revit version becomes the current one and a blank name the
        /// manifest's Name. Null when the file is missing or is no .NET assembly.
        /// </summary>
        public SmartRevitAppBase ReadApp(AppDescription app, string fullPathToMainDll)
        {
            try
            {
                Version version = AssemblyName.GetAssemblyName(fullPathToMainDll).Version;
                SmartRevitAppBase readApp = app as SmartRevitAppBase ?? new SmartRevitAppBase(app);
                // An update keeps the installed tool's own dock visibility and ribbon toolbar state.
                SmartRevitAppModel installed = app is SmartRevitAppBase ? null : InstalledAppsModel.FindApp(app.AppGUID);
                if (installed != null)
                {
                    readApp.IsVisibleInAppWindow = installed.IsVisibleInAppWindow;
                    readApp.IsVisibleInRevitRibbon = installed.IsCreateRevitToolbar;
                }
                readApp.AssemblyLocation = fullPathToMainDll;
                readApp.AssemblyName = Path.GetFileName(fullPathToMainDll);
                readApp.AppConfigLocation = Path.GetDirectoryName(fullPathToMainDll);
                readApp.Version = version.ToString();
                if (string.IsNullOrWhiteSpace(readApp.RevitVersion))
                {
                    readApp.RevitVersion = ApplicationControllers.CurrentRevitVersion;
                }
                if (string.IsNullOrWhiteSpace(readApp.AppName))
                {
                    readApp.AppName = ReadApplicationAddIn(fullPathToMainDll)?["Name"]?.InnerText ?? Path.GetFileNameWithoutExtension(fullPathToMainDll);
                }
                return readApp;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads an app that comes with no store description: its GUID is the manifest's AddInId.
        /// Null when no manifest with an AddInId names the assembly or the assembly cannot be read.
        /// </summary>
        public SmartRevitAppBase ReadAppForDeployment(string fullPathToMainDll, Session session)
        {
            XmlElement addIn = ReadApplicationAddIn(fullPathToMainDll);
            if (addIn == null || addIn["AddInId"] == null)
            {
                session?.Log($"ERROR : No .addin manifest with an AddInId names {fullPathToMainDll}");
                return null;
            }
            SmartRevitAppBase app = ReadApp(new SmartRevitAppBase { AppGUID = addIn["AddInId"].InnerText.Trim() }, fullPathToMainDll);
            session?.Log($"TOOlS4BIM DOCK : Read app {app?.AppName} {app?.Version} ({addIn["AddInId"].InnerText.Trim()})");
            return app;
        }

        /// <summary>
        /// Names of the ribbon panel and tab an app's own menu code creates, from the manifest's
        /// RevitToolbarPanelName and RevitToolbarTabName: [panel, tab, fallback tab]. The fallback
        /// is Revit's Add-Ins tab, used when the tab is blank.
        /// </summary>
        public List<string> ReadAppsMenuSettings(string dllPath)
        {
            XmlElement addIn = ReadApplicationAddIn(dllPath);
            return new List<string>
            {
                addIn?["RevitToolbarPanelName"]?.InnerText ?? "",
                addIn?["RevitToolbarTabName"]?.InnerText ?? "",
                AddInsTabName
            };
        }

        /// <summary>
        /// The app's own AddIn entry: the Application entry, else the first entry, of the manifest
        /// that names the assembly.
        /// </summary>
        private static XmlElement ReadApplicationAddIn(string dllPath)
        {
            string addinPath = FindAddinFile(dllPath);
            if (addinPath == null)
            {
                return null;
            }
            XmlDocument addin = new XmlDocument();
            addin.Load(addinPath);
            return (addin.SelectSingleNode("/RevitAddIns/AddIn[@Type='Application']") ?? addin.SelectSingleNode("/RevitAddIns/AddIn")) as XmlElement;
        }

        /// <summary>
        /// The first .addin manifest, in the assembly's folder or above, with an AddIn whose
        /// Assembly has the assembly's file name; null if none.
        /// </summary>
        internal static string FindAddinFile(string dllPath)
        {
            string dllName = Path.GetFileName(dllPath);
            for (DirectoryInfo folder = new DirectoryInfo(Path.GetDirectoryName(dllPath)); folder != null; folder = folder.Parent)
            {
                foreach (FileInfo file in folder.GetFiles("*.addin"))
                {
                    XmlDocument addin = new XmlDocument();
                    addin.Load(file.FullName);
                    foreach (XmlNode assembly in addin.SelectNodes("/RevitAddIns/AddIn/Assembly"))
                    {
                        if (string.Equals(assembly.InnerText.Trim().Split('\\', '/').Last(), dllName, StringComparison.OrdinalIgnoreCase))
                        {
                            return file.FullName;
                        }
                    }
                }
            }
            return null;
        }
    }
}
