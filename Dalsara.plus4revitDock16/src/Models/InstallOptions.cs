/*
 * Root of the configuration: it takes the configuration file's directory and then runs the dock
 * settings followed by the app options. Each section is applied only if it is present.
 */
using Dalsara.plus4revitDock16.Utils;
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;

namespace Dalsara.plus4revitDock16.Models
{
    public class InstallOptions
    {
        public DockConfig DockConfiguration { get; set; }
        public DockAppOpt DockAppOptions { get; set; }

        public InstallOptions() { }

        public void ProceedOptions(Session session, string configPathReadFrom)
        {
            try
            {
                // For a bare file name such as "opts.xml", this gives an empty string; for a null
                // path or a root path, it gives null. In those cases nothing is processed or
                // logged.
                string fileDirectory = Path.GetDirectoryName(configPathReadFrom);
                if (!string.IsNullOrWhiteSpace(fileDirectory))
                {
                    session?.Log($"TOOlS4BIM DOCK : Configuration file directory : {fileDirectory}");

                    if (DockConfiguration != null) DockConfiguration.ProceedSettings(session, configPathReadFrom);
                    if(DockAppOptions != null) DockAppOptions.ProceedDockAppOptions(session, fileDirectory);
                    if(DockAppOptions == null && DockConfiguration == null) session?.Log($"ERROR TOOlS4BIM DOCK : Configuration file seems to be empty");
                }
                
            }
            catch (Exception ex)
            {
                session?.Log($"ERROR TOOlS4BIM DOCK : Installing additional apps error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
            }
        }
    }
}
