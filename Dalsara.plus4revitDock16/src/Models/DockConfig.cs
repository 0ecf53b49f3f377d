/*
 * Applies dock options from the configuration through OptionsController: the update permission,
 * store tab visibility, visibility on Revit startup, the ProgramData install location and the
 * network license server. ProceedSettings applies the appearance and behaviour settings first,
 * then the license path. Each setting has its own try block, so a failure in one is logged and the
 * remaining settings are still applied. Field initializers supply the defaults used when the
 * configuration leaves a value out.
 */
using System;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Models.Activation;
using Dalsara.plus4revitDock16.Models.NLM;
using Dalsara.plus4revitDock16.Views.WPF;
using Dalsara.plus4revitDock16.Utils;
using Microsoft.Deployment.WindowsInstaller;
using System.Xml.Serialization;
using Sp.Agent;

namespace Dalsara.plus4revitDock16.Models
{
    public class DockConfig
    {
        /// <summary>
        /// Only true is ever written below, so false leaves the stored setting as it is.
        /// </summary>
        public bool InstallAppsInProgramData = false;

        public bool StartDockOnRevitStartup = true;
        public bool StoreTabVisibility = true;
        /// <summary>
        /// Handed to OptionsController as its ToString text.
        /// </summary>
        public UpdateAction UpdateSettings;
        public string NetworkLicensePath { get; set; }
        
        public DockConfig() { }

        public void ProceedSettings(Session session, string configPathReadFrom)
        {
            session?.Log($"TOOlS4BIM DOCK : Reading dock options");
            this.SetDockAppearanceAndBehaviourSettings(session);
            this.SetNetworkLicensePath(session);
        }

        internal void SetDockAppearanceAndBehaviourSettings(Session session)
        {
            try
            {
                // Each call below sits in its own try block, so one failing registry write does
                // not stop the others.
                OptionsController.SetUpdatePermissions(this.UpdateSettings.ToString());
            }
            catch (Exception ex)
            {
                if (session != null) session.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
            }

            try
            {
                OptionsController.SetStoreTabVisible(StoreTabVisibility); 
            }
            catch (Exception ex)
            {
                if (session != null) session.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
            }

            try
            {
                OptionsController.SetDockDefaultVisible(StartDockOnRevitStartup); 
            }
            catch (Exception ex)
            {
                if (session != null) session.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
            }

            try
            {
                if(InstallAppsInProgramData)
                {
                    // The in-memory user settings change only when the write reports success,
                    // which keeps them in step with what was stored.
                    if (OptionsController.SetInstallAppsInProgramData(InstallAppsInProgramData, session))
                    {
                        SettingsModel.User.InstallAppsInProgramData = InstallAppsInProgramData;
                    }
                }
            }
            catch (Exception ex)
            {
                if (session != null) session.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
            }
        }
        /// <summary>
        /// A path is accepted in steps. It must not be blank, it must pass the distributor URL
        /// check, and SetDefaultUri must succeed; only then is network licensing switched on. A
        /// blank path does nothing. An invalid path is logged. A false result from SetDefaultUri
        /// leaves network use off and is not logged.
        /// </summary>
        internal void SetNetworkLicensePath(Session session)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(NetworkLicensePath))
                {
                    if(ConfigurationModel.IsValidDistributorUrl(NetworkLicensePath))
                    {
                        if (ConfigurationModel.SetDefaultUri(NetworkLicensePath, null))
                        {
                            OptionsController.SetUseNetwork(true); 
                        }
                    }
                    else
                    {
                        if (session != null) session.Log($"ERROR TOOlS4BIM DOCK : License server network path {NetworkLicensePath} is invalid");
                    }
                }
            }
            catch (Exception ex)
            {
                if (session != null) session.Log($"ERROR TOOlS4BIM DOCK : License server network path set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
            }
        }

    }
}
