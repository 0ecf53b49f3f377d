/*
 * Describes the app section of an installer configuration: extra app packages to install, plus two
 * lists of apps to show in the favorites tab and in the Revit ribbon. ProceedDockAppOptions works
 * in a fixed order. It first resolves each listed file on disk or in the configuration directory,
 * and passes the files it finds to the MSI installer together with a DTX reader and a registry
 * controller. It then passes both visibility lists to the registry controller. Failures in either
 * step are caught and written to the installer session log. App holds the XML attributes of one
 * entry plus a resolved path that is not serialized.
 */
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Utils;
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalsara.plus4revitDock16.Models
{
    public class DockAppOpt
    {

        /// <summary>
        /// Entries whose File is checked as given first, then relative to the configuration file's
        /// directory.
        /// </summary>
        public List<App> InstallTools { get; set; }
        /// <summary>
        /// Passed as is to the registry controller; it may be null or empty, as may the ribbon
        /// list.
        /// </summary>
        public List<App> VisibleToolsInFavorites { get; set; }
        public List<App> VisibleToolsInRevitRibbonMenu { get; set; }

        public DockAppOpt() { }

        /// <summary>
        /// Installs the InstallTools, then applies the visibility lists to the registered apps.
        /// </summary>
        internal void ProceedDockAppOptions(Session session, string directory)
        {
            // Installation is skipped when no tools are listed, but the visibility step below
            // still runs.
            if (!CollectionUtils.IsNullOrEmptyIList(this.InstallTools))
            {
                session?.Log($"TOOlS4BIM DOCK : Reading tools for additional installation");
                this.InstallToolsFromList(session, directory);
            }
            this.SetVisibleInFavoritesAndRibbonMenu(session, directory);
        }

        private void SetVisibleInFavoritesAndRibbonMenu(Session session, string directory)
        {
            // Runs only if at least one list has items; both lists are still passed, even when one
            // is empty or null.
            if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites) || !CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
            {
                if (session != null)
                {
                    if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites) && !CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
                    {
                        session?.Log($"TOOlS4BIM DOCK : Setting apps visible in 'Favorite Tools' and 'Revit ribbon menu'");
                    }
                    else if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites))
                    {
                        session?.Log($"TOOlS4BIM DOCK : Setting apps visible in 'Favorite Tools'");
                    }
                    else if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
                    {
                        session?.Log($"TOOlS4BIM DOCK : Setting apps visible in 'Revit ribbon menu'");
                    }
                }

                // A failure here is logged with the message variant that matches which lists are
                // non-empty, and it is not rethrown.
                try
                {
                        RegisterAppToRegistryController.SetVisibleInFavoritesAndRibbonMenu(session, VisibleToolsInFavorites, VisibleToolsInRevitRibbonMenu);
                }
                catch (Exception ex)
                {
                    if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites) && !CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
                    {
                        session?.Log($"TOOlS4BIM DOCK : Setting apps visibility in 'Favorite Tools' and 'Revit ribbon menu' error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                    }
                    else if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites))
                    {
                        session?.Log($"TOOlS4BIM DOCK : Setting apps visibility in 'Favorite Tools' error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                    }
                    else if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
                    {
                        session?.Log($"TOOlS4BIM DOCK : Setting apps visibility in 'FRevit ribbon menu' error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                    }
                }
            }
        }

        /// <summary>
        /// An entry is resolved in this order. If File exists as given, it is used. Otherwise, if
        /// configDirectory is not blank, the file is looked up under that directory; for example,
        /// File "Tool.msi" with "C:\cfg" becomes "C:\cfg\Tool.msi". An entry found in neither place
        /// is dropped, and only its "Reading File" line is logged.
        /// </summary>
        private void InstallToolsFromList(Session session, string configDirectory)
        {
            if(!CollectionUtils.IsNullOrEmptyIList(this.InstallTools))
            {
                try
                {
                    MsiAppInstaller installer = new MsiAppInstaller();
                    List<App> installApps = new List<App>();
                    string pathInConfigDirectory;
                    foreach (App app in InstallTools)
                    {
#pragma warning disable S2583 // Conditionally executed code should be reachable
                        // Null entries and entries with an empty File are skipped without any log
                        // line.
                        if (app != null && !string.IsNullOrEmpty(app.File))
                        {
                            // Reset for each entry so a path from an earlier entry is never
                            // reused.
                            pathInConfigDirectory = "";
                            try
                            {
                                session?.Log($"TOOlS4BIM DOCK : Reading File - {app.File}");
                                if (!File.Exists(app.File) && !string.IsNullOrWhiteSpace(configDirectory))
                                {
                                    pathInConfigDirectory = Path.Combine(configDirectory, app.File);
                                    if (File.Exists(pathInConfigDirectory))
                                    {
                                        session?.Log($"TOOlS4BIM DOCK : Adding File - {pathInConfigDirectory} for install");
                                        // The resolved path is stored on the configured App object
                                        // itself, and that same object goes into the install list.
                                        app.FinalLocation = pathInConfigDirectory;
                                        installApps.Add(app);
                                    }
                                }
                                else if(File.Exists(app.File))
                                {
                                    session?.Log($"TOOlS4BIM DOCK : Adding File - {app.File} for install");
                                    app.FinalLocation = app.File;
                                    installApps.Add(app);
                                }
                            }
                            catch (Exception exAdd)
                            {
                                session?.Log($"ERROR TOOlS4BIM DOCK : Additional app read error message:\n{exAdd.Message}.\nStack trace:\n{exAdd.StackTrace}");
                            }
                        }
#pragma warning restore S2583 // Conditionally executed code should be reachable
                    }
                    // The installer is called only when at least one file was found.
                    if (!CollectionUtils.IsNullOrEmptyIList(installApps))
                    {
                        installer.InstallApps(installApps, new ReadAppFromDtxController(), new RegisterAppToRegistryController(), session);
                    }
                }
                catch (Exception ex)
                {
                    // This outer catch covers the installer's construction and the InstallApps
                    // call.
                    session?.Log($"ERROR TOOlS4BIM DOCK : Installing additional apps error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                }
            }
        }
    }

    public class App
    {
        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string File { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string Url { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool IncludeInRibbonMenu { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool IncludeInFavoriteToolsTab { get; set; }

        /// <summary>
        /// Not read from XML; it is filled in at run time only for entries whose file was found.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string FinalLocation { get; set; }
        
        public App() 
        {
        }
    }
}
