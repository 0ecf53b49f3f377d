/*
 * Registers the add-in with Revit and sets up its state at startup. OnStartup loads options, may
 * switch the licence distributor address using an install arguments file next to the assembly, and
 * reloads the app list. It then runs pending delayed uninstalls and old-version clean-up, may
 * auto-update, and finally wires events, the ribbon, the dockable window and options. UIAPP and
 * oEventsController are static, so OnShutdown and other code can reach the host application and
 * the events controller later.
 */
using Ac.Gui.Forms;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Controllers.UninstallApp;
using Dalsara.plus4revitDock16.Controllers.UpdateApp;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.NLM;
using Dalsara.plus4revitDock16.Utils;
using Dalsara.plus4revitDock16.Views;
using Sp.Agent;
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Dalsara.plus4revitDock16
{
  /// <summary>
  /// Revit entry point. Every startup step runs inside one try, so a throw skips all the steps
  /// after it, including the ribbon and dock panel, and the host is told the start failed.
  /// </summary>
  class Start: IExternalApplication
  {
    /// <summary>
    /// Assigned only after the app-list steps succeed, so it stays null if any of them throws.
    /// </summary>
    public static UIControlledApplication UIAPP;

    public static EventsController oEventsController;

    /// <summary>
    /// Public, static and writable, so the default of true holds only until other code changes it.
    /// </summary>
    public static bool UseDefaultProxy = true;
    /// <summary>
    /// True only between the controller construction and the end of the full reload, so code
    /// running during those steps can tell it is inside startup.
    /// </summary>
    public static bool IsApplicationInOnStartPhase = false;

    public Result OnStartup(UIControlledApplication uiaApp)
    {
      try
      {
        // A failure of this store check is swallowed on its own so the remaining startup steps
        // still run.
        try { SpAgent.Configuration.VerifyStoresInitialized(); }
        catch { }
        ApplicationControllers.SetAcMuiLanguage();
        UIApplicationModel.ControlledApplication = uiaApp;
        // Options come from the registry before the arguments file is read, so a valid file can
        // then override the network-licence setting.
        OptionsController.RetrieveOptionsFromRegister();
        SetDistributorUrlByArgumentsFile();
        // The installed-app reader is assigned before the controller is built and the app list is
        // reloaded below.
        AppsController.InstalledAppReader = new RegisterAppToRegistryController();
        IsApplicationInOnStartPhase = true;
        new ApplicationControllers(true);
        // Clears any earlier connection error before the full reload.
        ApplicationControllers.ErrorMessageOnConnection = "";
        ApplicationControllers.ReloadMyAppsFull();
        // Closes the progress window if the reload left it visible.
        if (Progress.IsShown) { Progress.Hide(); }
        IsApplicationInOnStartPhase = false;
        DelayedUninstallController.DelayedAppsForUninstall.UninstallApps();
        DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.ClearOlderAppVersions();

        // Auto-update runs only when the user chose Auto, the app list is non-empty and at least
        // one update is counted; a throw from it is ignored so the ribbon and dock are still
        // created.
        if (SettingsModel.User.UpdateActionSetting == UpdateAction.Auto && 
          !CollectionUtils.IsNullOrEmptyIList(ApplicationControllers.MyApps.MyApps) &&
          ApplicationControllers.MyApps.AppUpdateCount > 0)
        {
          try { ApplicationControllers.AutoUpdateAllAps(); }
          catch { }
        }
        UIAPP = uiaApp;
        oEventsController = new EventsController();
        oEventsController.RegisterEvents(uiaApp);

        Views.Ribbon myribbon = new Views.Ribbon();
        myribbon.CreateRibbon(uiaApp);

        Controllers.DockController.RegisterDockableWindow(uiaApp);
        OptionsController.SetOptions();

        var modalPopup = new ModalDialogPopup();

        // The value is discarded; reading it touches ExternalEventsController, so its static
        // initialisation runs here inside OnStartup.
        var _ = ExternalEventsController.ExEvent.IsPending;

        // Repeats the language call from the top, now after the ribbon, dock window and options
        // are set up.
        ApplicationControllers.SetAcMuiLanguage();

      }
      catch
      {
        // Any throw from the steps above ends here, and Revit is told the add-in did not start.
        return Result.Failed;
      }
      return Result.Succeeded;
    }

    /// <summary>
    /// Reads an optional arguments file beside the assembly. If its SPLicenseLocation value is a
    /// valid distributor URL, that value becomes the default URI and network licences are turned
    /// on. The file is deleted if the current distributor already equals the value, ignoring case,
    /// or after SetDefaultUri succeeds. If SetDefaultUri fails, the file stays for the next start.
    /// Every exception is swallowed.
    /// </summary>
    private static void SetDistributorUrlByArgumentsFile()
    {
      try
      {
        // Despite its name, this holds the assembly file path; its directory is taken below.
        string pathToPluginFolder = Assembly.GetExecutingAssembly().Location;
        string pathToOptionalInstallArgsFile = Path.Combine(Path.GetDirectoryName(pathToPluginFolder),
          "Ac.Products.Installer.Arguments.txt");

        if (File.Exists(pathToOptionalInstallArgsFile))
        {
          InstallArgsParser installArgsParser = new InstallArgsParser(pathToOptionalInstallArgsFile);
          if (installArgsParser != null && installArgsParser.Parameters != null)
          {
            if (installArgsParser.Parameters.Count > 0)
            {
              if (installArgsParser.Parameters.ContainsKey("SPLicenseLocation") &&
                ConfigurationModel.IsValidDistributorUrl(installArgsParser.Parameters["SPLicenseLocation"]))
              {
                // If reading the current distributor throws, the code goes on to set the new URI
                // as if the two differed.
                try 
                { 
                  if(SpAgent.Configuration.DistributorBaseUri.ToString().ToLower() == 
                    installArgsParser.Parameters["SPLicenseLocation"].ToLower())
                  {
                    File.Delete(pathToOptionalInstallArgsFile);
                    return;
                  }
                }
                catch{}
                if (ConfigurationModel.SetDefaultUri(installArgsParser.Parameters["SPLicenseLocation"], null))
                {
                  SettingsModel.User.UseNetworkLicences = true;
                  OptionsController.SetUseNetwork(true);
                  try { File.Delete(pathToOptionalInstallArgsFile); }
                  catch { }
                }
              }
            }
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// The null check covers a startup that failed before the events controller was created.
    /// </summary>
    public Result OnShutdown(UIControlledApplication uiaApp)
    {
      oEventsController?.UnRegisterEvents(uiaApp);
      return Result.Succeeded;
    }

  }
}
