/*
 * Tests of the dock's licensing. Each test sets up registry values, theme URLs, files and static
 * fields, starts the dock with TestHost.StartDock, and checks licence status, the activation flow,
 * saved client details or the licence server setting. The helpers WithInstalledAppsOfEveryType,
 * WithClientInfo and WithCleanLicenceServerSettings do the setup, run the test body and undo the
 * setup in finally blocks. The state is process-wide: the current-user registry,
 * SettingsModel.User, SpAgent.Configuration and static members of ApplicationControllers. Anything
 * a test changes is therefore put back before it returns. Theme URLs and registry values must be
 * set before StartDock, because the start reads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.Activation;
using Dalsara.plus4revitDock16.Views.Themes;
using Microsoft.Win32;
using Sp.Agent;
using Tallenex.Dock.Api.Model.Apps;
using Tallenex.Dock.AppRemover.Model;
using Xunit;

namespace Dock.Tests
{
    /// <summary>Licences, activation, trial, client info and the licence server address (D13-D16).</summary>
    public class LicenceTests
    {
        /// <summary>
        /// Registry path of the dock's per-user options. The tests open it under HKEY_CURRENT_USER,
        /// both to seed values and to read back what the dock wrote.
        /// </summary>
        const string DockKey = @"SOFTWARE\DALSARA\plus4revitDock\2016\Dock";
        /// <summary>
        /// Location where the dock saves client details, under the roaming application data folder.
        /// WithClientInfo backs it up, removes it, and restores it afterwards.
        /// </summary>
        static readonly string ClientInfoXml = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Example Vendor", "Dock", "ClientInfo.xml");
        /// <summary>
        /// Every AppCommercialType value. Tests loop over this array, so a member added to the enum
        /// is covered without editing them.
        /// </summary>
        static readonly AppCommercialType[] Types = (AppCommercialType[])Enum.GetValues(typeof(AppCommercialType));

        // One installed copy of the sample add-in per commercial type, each described by the store.
        static void WithInstalledAppsOfEveryType(Action<Dictionary<AppCommercialType, AppDescription>> test)
        {
            // A fresh GUID per type. Registry keys and store entries from one run then cannot
            // collide with another run's or with real installs.
            var guids = Types.ToDictionary(t => t, t => Guid.NewGuid().ToString());
            // Folder holding the sample add-in assembly. It is registered as each app's
            // AppConfiguration, so every app points at a real assembly.
            string folder = Path.GetDirectoryName(typeof(SampleAddin.HelloCommand).Assembly.Location);
            // Saved here so the finally block can put the theme value back after the store URL is
            // pointed at the local server.
            string storeUrl = ThemeManager.GetValue("StoreUrl");
            using (var server = new LocalServer())
            {
                try
                {
                    foreach (var type in Types)
                    {
                        // Registers each app as installed, pointing at the sample add-in folder
                        // and its DLL.
                        using (var key = Registry.CurrentUser.CreateSubKey(RegistyConstants.PathToKeys + "\\" + guids[type]))
                        {
                            key.SetValue("AppConfiguration", folder);
                            key.SetValue("AssemblyName", "SampleAddin.dll");
                        }
                    }
                    // The store XML lists one AppDescription per type, using the same GUID as the
                    // registry entry, so the dock can match store entries to installs. The enum
                    // name fills both the app name and AppCommerceType; the Free type, for
                    // example, becomes the app "Sample Free" with commerce type "Free".
                    server.Files["store.xml"] = Encoding.UTF8.GetBytes("<AppStoreSource><AppsForRevit><AvailableApps RevitVersion=\"2016\"><Apps>" +
                        string.Concat(Types.Select(t => string.Format("<AppDescription AppName=\"Sample {0}\" AppGUID=\"{1}\"><AppCommerceType>{0}</AppCommerceType><InstallerUrl>{2}sample.msi</InstallerUrl></AppDescription>", t, guids[t], server.BaseUrl))) +
                        "</Apps></AvailableApps></AppsForRevit></AppStoreSource>");
                    // Must be set before StartDock, which loads the store from this URL.
                    ThemeFile.Set("StoreUrl", server.BaseUrl + "store.xml");

                    TestHost.StartDock();
                    // After start, looks up each installed app by its GUID in My Apps, and hands
                    // the test a map from commercial type to the dock's description.
                    test(Types.ToDictionary(t => t, t => ApplicationControllers.MyApps.FindApp(guids[t])));
                }
                finally
                {
                    // Passing false makes DeleteSubKeyTree ignore absent keys, so cleanup runs
                    // even if registration stopped partway.
                    foreach (var guid in guids.Values)
                        Registry.CurrentUser.DeleteSubKeyTree(RegistyConstants.PathToKeys + "\\" + guid, false);
                    ThemeFile.Set("StoreUrl", storeUrl);
                }
            }
        }

        [Fact]
        public void StartGivesEachInstalledAppItsLicenceStatus()
        {
            // Network licences on, with a valid distributor address the stand-in cannot reach.
            Registry.CurrentUser.CreateSubKey(DockKey).SetValue("UseNetworkLicences", "True");
            // With a distributor URI set, the start consults network licences. The assertions
            // expect that no licence comes back for any paid type.
            SpAgent.Configuration.DistributorBaseUri = new Uri("http://127.0.0.1:8123/");
            try
            {
                WithInstalledAppsOfEveryType(apps =>
                {
                    // Confirms the dock read the registry value "True" into the user settings
                    // during start.
                    Assert.True(SettingsModel.User.UseNetworkLicences);
                    foreach (var type in Types)
                    {
                        Assert.Equal(AppStoreStatus.Installed, apps[type].AppInstallStatus);
                        // Only the Free type ends up Activated and listed as a Tool. Every other
                        // type, ThirdPartyActivation included, stays NonActivated under
                        // AwaitingActivation.
                        bool free = type == AppCommercialType.Free;
                        Assert.Equal(free ? AppActivationStatus.Activated : AppActivationStatus.NonActivated, apps[type].ActivationStatus);
                        Assert.Equal(free ? ToolGroup.Tool : ToolGroup.AwaitingActivation, apps[type].ToolGroupForMyTools);
                    }
                });
            }
            finally
            {
                // All three places are reset: registry, in-memory model and the SpAgent static.
                // Later tests read each of them.
                Registry.CurrentUser.CreateSubKey(DockKey).DeleteValue("UseNetworkLicences", false);
                SettingsModel.User.UseNetworkLicences = false;
                SpAgent.Configuration.DistributorBaseUri = null;
            }
        }

        [Fact]
        public void PaidAppWithoutLicenceOpensActivationInsteadOfTheAppFreeAppOpens()
        {
            // Collects every app for which the dock raises ActivateAppClick.
            var activationAsked = new List<AppDescription>();
            Action<AppDescription> onActivate = app => activationAsked.Add(app);
            ApplicationControllers.ActivateAppClick += onActivate;
            try
            {
                WithInstalledAppsOfEveryType(apps =>
                {
                    // The dock's frame, never constructed (WPF runs nowhere here): OpenApp's first step,
                    // choosing the app to show, is what the test sees before the page navigation throws.
                    ApplicationControllers.MainFrame = (System.Windows.Controls.Frame)FormatterServices.GetUninitializedObject(typeof(System.Windows.Controls.Frame));
                    foreach (var type in Types)
                    {
                        // Both are reset per type, so one iteration's result cannot satisfy the
                        // next one's assertions.
                        activationAsked.Clear();
                        UiStateModel.ActiveAppGuid = "";
                        ApplicationControllers.AppClicked(apps[type]);

                        // Free and ThirdPartyActivation apps open: ActiveAppGuid becomes their
                        // GUID and no activation is asked. Every other type leaves ActiveAppGuid
                        // empty and raises ActivateAppClick exactly once with that app.
                        bool opens = type == AppCommercialType.Free || type == AppCommercialType.ThirdPartyActivation;
                        Assert.Equal(opens ? apps[type].AppGUID : "", UiStateModel.ActiveAppGuid);
                        // The xUnit collection overload of Assert.Equal compares element by
                        // element, so this checks both the count and the identity of the app.
                        Assert.Equal(opens ? new AppDescription[0] : new[] { apps[type] }, activationAsked);
                    }
                });
            }
            finally
            {
                // The handler sits on a static event, so it must be removed or later tests would
                // keep filling this list.
                ApplicationControllers.ActivateAppClick -= onActivate;
                ApplicationControllers.MainFrame = null;
                UiStateModel.ActiveAppGuid = "";
            }
        }

        [Fact]
        public void ActivateFromTheStoreAsksOnceWhenMyToolsLoads()
        {
            var activationAsked = new List<AppDescription>();
            Action<AppDescription> onActivate = app => activationAsked.Add(app);
            ApplicationControllers.ActivateAppClick += onActivate;
            try
            {
                // This paid app exists only as an object; it is in neither the registry nor a
                // store.
                var paid = new AppDescription { AppGUID = Guid.NewGuid().ToString(), AppName = "Paid Tool" };
                // The store's activate command opens My Tools (no frame here), whose page then loads;
                // later the tab is shown again.
                Dalsara.plus4revitDock16.Views.WPF.AppCommands.OpenActivateAppInMyToolsTab.Execute(paid);
                // The tab loads twice but activation is asked once. The pending request from the
                // command is consumed by the first load.
                ApplicationControllers.RaiseStoreTabLoaded();
                ApplicationControllers.RaiseStoreTabLoaded();
                Assert.Equal(new[] { paid }, activationAsked);
            }
            finally
            {
                ApplicationControllers.ActivateAppClick -= onActivate;
            }
        }

        // The key box keeps the model of the last well-formed key; ActivateApplication activates it.
        static void ActivateFromKeyBox(ActivationModel model)
        {
            // Reflection on non-public static members of the key box. Renaming them breaks these
            // tests at run time, not at compile time.
            var keyBox = typeof(Dalsara.plus4revitDock16.Views.Activation.ActivationTextBox);
            keyBox.GetProperty("_activationModel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, model);
            keyBox.GetMethod("ActivateApplication", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void KeyIsActivatedOnlineThenRefusedAndLicencesReread()
        {
            // Saved and restored in finally, because the context is per thread and test runners
            // reuse threads.
            var previous = SynchronizationContext.Current;
            // A plain SynchronizationContext posts callbacks to the thread pool. The activation's
            // completion code can then run without a WPF dispatcher.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext()); // the dock's UI thread
            try
            {
                // A fresh start with the store unreachable: no activation handler until the dock starts.
                typeof(ActivationModel).GetField("ActivationCompleated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                string storeUrl = ThemeManager.GetValue("StoreUrl");
                // No store is reachable at this URL during start; the real value is restored right
                // after.
                ThemeFile.Set("StoreUrl", "http://127.0.0.1:9/store.xml");
                TestHost.StartDock();
                ThemeFile.Set("StoreUrl", storeUrl);
                // The private licence list is read before activation. Identity comparison later
                // shows whether it was replaced.
                var licences = typeof(ActivatedAppsController).GetField("Licences", BindingFlags.NonPublic | BindingFlags.Instance);
                object before = licences.GetValue(ActivatedAppsController.ValidLicencesSingleton);

                var model = new ActivationModel();
                var finished = new ManualResetEventSlim();
                bool started = false;
                // started records the progress flag turning on, and finished signals it turning
                // off. Both are needed to show the asynchronous activation really ran from start
                // to end.
                model.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "IsActivationInProgress")
                    {
                        if (model.IsActivationInProgress) started = true; else finished.Set();
                    }
                };
                // A key pasted from a mail with typographic dashes.
                model.ActivationKey = "ABCDE\u201312345\u2014FGHIJ\u201067890\u2013KLMNO";
                // The setter replaces the typographic dash characters with ASCII hyphens, so the
                // pasted key becomes the plain form shown.
                Assert.Equal("ABCDE-12345-FGHIJ-67890-KLMNO", model.ActivationKey);
                // A null from the IDataErrorInfo indexer means the normalised key passes
                // validation.
                Assert.Null(((IDataErrorInfo)model)["ActivationKey"]);

                ActivateFromKeyBox(model);

                // Activation runs on another thread. This waits up to ten seconds for
                // IsActivationInProgress to go back to false.
                Assert.True(finished.Wait(10000));
                Assert.True(started);
                Assert.False(model.LastActivationSucceeded);
                Assert.Equal("Error: Activation of key 'ABCDE-12345-FGHIJ-67890-KLMNO' was refused by the licence server.", model.LastActivationResultMessage);
                // ActivationCompleted reread the licences, though no store was loaded.
                Assert.NotSame(before, licences.GetValue(ActivatedAppsController.ValidLicencesSingleton));
                // After the refusal the reread list is empty: no licence is valid.
                Assert.Empty((IEnumerable<LicenseItemModel>)licences.GetValue(ActivatedAppsController.ValidLicencesSingleton));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void MalformedKeyIsRefusedBeforeAnyRequest()
        {
            // Three rejected shapes: too few groups, a non-alphanumeric last character, and
            // underscores in place of hyphens.
            foreach (var key in new[] { "ABCDE-12345", "ABCDE-12345-FGHIJ-67890-KLMN!", "ABCDE_12345_FGHIJ_67890_KLMNO" })
            {
                var model = new ActivationModel { ActivationKey = key };
                Assert.NotNull(((IDataErrorInfo)model)["ActivationKey"]);
                // The command is disabled for an invalid key, so the form's button cannot start a
                // request.
                Assert.False(model.ActivationCommand.CanExecute(null));

                ActivateFromKeyBox(model);

                // ActivateOnline clears the message first; it was never reached.
                Assert.Null(model.LastActivationResultMessage);
                // The progress flag never turned on, so no request was sent.
                Assert.False(model.IsActivationInProgress);
            }
        }

        // Client details of this test run, saved where the dock keeps them; the file and singleton go afterwards.
        static void WithClientInfo(Action<ClientInfo, LocalServer> test)
        {
            // The private static singleton is cleared. ClientInfoSingleton then builds a new
            // instance instead of reusing one from an earlier test or from the user's saved file.
            var singleton = typeof(ClientInfo).GetField("_clientInfoSingleton", BindingFlags.NonPublic | BindingFlags.Static);
            string actionsUrl = ThemeManager.GetValue("ActionsUrl");
            // The user's saved details are kept in memory and the file is removed, so the test
            // starts with nothing saved. The bytes are written back in finally.
            byte[] saved = File.Exists(ClientInfoXml) ? File.ReadAllBytes(ClientInfoXml) : null;
            if (saved != null) File.Delete(ClientInfoXml);
            singleton.SetValue(null, null);
            using (var server = new LocalServer())
            {
                try
                {
                    // Actions go to the local server, which records each request it receives.
                    ThemeFile.Set("ActionsUrl", server.BaseUrl + "actions/");
                    var info = ClientInfo.ClientInfoSingleton;
                    // Fills the details in so the test body starts from a complete set;
                    // ClientInfoSignleton's HasErrors is asserted false later.
                    info.Firstname = "Ada";
                    info.Surname = "Lovelace";
                    info.Company = "Engines Ltd";
                    info.JobTitle = "Analyst";
                    info.Email = "ada@engines.test";
                    info.Phone = "123";
                    info.Country = "UK";
                    test(info, server);
                }
                finally
                {
                    ThemeFile.Set("ActionsUrl", actionsUrl);
                    singleton.SetValue(null, null);
                    if (File.Exists(ClientInfoXml)) File.Delete(ClientInfoXml);
                    if (saved != null) File.WriteAllBytes(ClientInfoXml, saved);
                }
            }
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds. On timeout it returns silently, and
        /// the caller's next assertion reports the failure.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
        }

        [Fact]
        public void ClientInfoIsSavedReadBackAndSentWithTheFreeToolReport()
        {
            WithClientInfo((info, server) =>
            {
                // Trial: the app asked for, then the trial form's button. The details are saved
                // before the request; the request itself waits behind the progress modal (WPF).
                var app = new AppDescription { AppName = "Sample", AppShortName = "Sample" };
                // GetTrialClicked stores the clicked app as AppForTrial, which SendTrialRequest
                // then uses.
                ApplicationControllers.GetTrialClicked(app);
                Assert.Same(app, ApplicationControllers.AppForTrial);
                ActivationModel.SendTrialRequest();
                Assert.False(info.HasErrors());
                // Load reads the saved file, so these values show the details were written before
                // the request.
                Assert.Equal("ada@engines.test", ClientInfo.Load().Email);
                Assert.Equal("Engines Ltd", ClientInfo.Load().Company);
                // AppForTrial is static and is cleared so later code sees no pending trial.
                ApplicationControllers.AppForTrial = null;

                // Free tool: the form's Send button posts the details to the actions server, which refuses.
                File.Delete(ClientInfoXml);
                var form = new ModalContentModel { Code = ModalContentWindowType.FreeToolClientInfo };
                bool closed = false;
                form.Closed += () => closed = true;
                // The "True" argument is the form's yes answer. The form closes with YesNoResult
                // true, even though the server refuses the post.
                form.SendInfoCommand.Execute("True");
                Assert.True(closed);
                Assert.True(form.YesNoResult);
                Assert.Equal("Lovelace", ClientInfo.Load().Surname);

                // The post is sent asynchronously. Server threads add to Requests, so every read
                // takes the lock.
                WaitFor(() => { lock (server.Requests) return server.Requests.Count > 0; });
                string request;
                lock (server.Requests) request = Assert.Single(server.Requests);
                Assert.StartsWith("POST /actions/activation data=", request);
                // The body is form-encoded. The prefix is cut off, '+' becomes a space, then
                // percent escapes are undone to get the JSON. Replacing before unescaping keeps a
                // literal plus, sent as %2B, intact.
                string json = Uri.UnescapeDataString(request.Substring("POST /actions/activation data=".Length).Replace('+', ' '));
                // Fields are checked as substrings, so the order of JSON properties does not
                // matter.
                foreach (var part in new[] { "\"Email\":\"ada@engines.test\"", "\"Firstname\":\"Ada\"", "\"RequestedFeatures\":[\"Free Tool\"]", "\"ActivationKey\":\"Free\"", "\"LicenseType\":\"Free\"", "\"RevitVersion\":\"2016\"", "\"Vendor\":\"DALSARA\"" })
                    Assert.Contains(part, json);
            });
        }

        [Fact]
        public void InvalidClientInfoBlocksTheRequest()
        {
            WithClientInfo((info, server) =>
            {
                // An email that fails validation is enough to block both the trial and the
                // free-tool request.
                info.Email = "not an address";
                ApplicationControllers.AppForTrial = new AppDescription { AppShortName = "Sample" };
                ActivationModel.SendTrialRequest();
                // The trial request turns SupressErrors off, so the form shows the validation
                // message asserted next.
                Assert.False(info.SupressErrors);
                Assert.Equal("Enter valid email", ((IDataErrorInfo)info)["Email"]);

                var form = new ModalContentModel { Code = ModalContentWindowType.FreeToolClientInfo };
                bool closed = false;
                form.Closed += () => closed = true;
                form.SendInfoCommand.Execute("True");

                // Details never shown in a form count too.
                Assert.True(new ClientInfo().HasErrors());

                // A fixed wait gives any asynchronous post time to arrive before the test asserts
                // that none did.
                Thread.Sleep(500);
                Assert.False(closed);
                // Nothing was saved, because the failed validation stopped the send before the
                // save.
                Assert.False(File.Exists(ClientInfoXml));
                lock (server.Requests) Assert.Empty(server.Requests);
                ApplicationControllers.AppForTrial = null;
            });
        }

        /// <summary>
        /// The installer arguments file, placed beside the dock assembly, where the dock's start
        /// looks for it.
        /// </summary>
        static readonly string ArgumentsFile = Path.Combine(Path.GetDirectoryName(typeof(ApplicationControllers).Assembly.Location), "Ac.Products.Installer.Arguments.txt");

        // The installer's arguments file beside the add-in, then the host starts the add-in.
        static void StartWithArgumentsFile(string licenceLocation)
        {
            // The address follows the /SPLicenseLocation switch, one argument per line.
            File.WriteAllLines(ArgumentsFile, new[] { "/INSTALLDIR", "C:\\Dock", "/SPLicenseLocation", licenceLocation });
            TestHost.StartDock();
        }

        // The deployment options an installer custom action reads from its folder.
        static void DeployWithNetworkLicensePath(string path)
        {
            // TestFolders.New gives a fresh folder, which is deleted recursively in finally.
            string folder = TestFolders.New();
            try
            {
                File.WriteAllText(Path.Combine(folder, "InstallOptions.xml"),
                    "<InstallOptions><DockConfiguration><NetworkLicensePath>" + path + "</NetworkLicensePath></DockConfiguration></InstallOptions>");
                // A null session means the custom action has no installer session to log to.
                MsiAppInstaller.InstallAppsFromMsiFilesInFolder(null, folder);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        static void WithCleanLicenceServerSettings(Action test)
        {
            string storeUrl = ThemeManager.GetValue("StoreUrl");
            using (var server = new LocalServer())
            {
                try
                {
                    ThemeFile.Set("StoreUrl", server.BaseUrl + "store.xml");
                    // Removed first so the test sees only what the start or deployment itself
                    // writes.
                    Registry.CurrentUser.CreateSubKey(DockKey).DeleteValue("UseNetworkLicences", false);
                    test();
                }
                finally
                {
                    ThemeFile.Set("StoreUrl", storeUrl);
                    // Deletes every value the start or the deployment options may write under the
                    // Dock key.
                    using (var key = Registry.CurrentUser.CreateSubKey(DockKey))
                        foreach (var name in new[] { "UseNetworkLicences", "UpdateSettings", "StoreTabVisible", "DockDefaultVisible" })
                            key.DeleteValue(name, false);
                    // An invalid address leaves the arguments file in place, so it is removed
                    // here.
                    File.Delete(ArgumentsFile);
                    SettingsModel.User.UseNetworkLicences = false;
                    SpAgent.Configuration.DistributorBaseUri = null;
                }
            }
        }

        [Fact]
        public void ArgumentsFileAndDeploymentOptionsSetTheLicenceServer()
        {
            WithCleanLicenceServerSettings(() =>
            {
                StartWithArgumentsFile("http://127.0.0.1:8123/");
                // A valid arguments file is deleted once it has been applied.
                Assert.False(File.Exists(ArgumentsFile));
                Assert.Equal(new Uri("http://127.0.0.1:8123/"), SpAgent.Configuration.DistributorBaseUri);
                Assert.True(SettingsModel.User.UseNetworkLicences);
                Assert.Equal("True", Registry.CurrentUser.OpenSubKey(DockKey).GetValue("UseNetworkLicences"));

                // Removed so the deployment step has to write the value again on its own.
                Registry.CurrentUser.CreateSubKey(DockKey).DeleteValue("UseNetworkLicences", false);
                DeployWithNetworkLicensePath("http://127.0.0.1:8124/");
                Assert.Equal(new Uri("http://127.0.0.1:8124/"), SpAgent.Configuration.DistributorBaseUri);
                Assert.Equal("True", Registry.CurrentUser.OpenSubKey(DockKey).GetValue("UseNetworkLicences"));
            });
        }

        [Fact]
        public void InvalidLicenceServerAddressChangesNothing()
        {
            WithCleanLicenceServerSettings(() =>
            {
                // Three rejected forms: an https scheme, no port, and no scheme at all.
                foreach (var address in new[] { "https://127.0.0.1:8123/", "http://127.0.0.1/", "127.0.0.1:8123" })
                {
                    StartWithArgumentsFile(address);
                    // A rejected address leaves the arguments file unconsumed.
                    Assert.True(File.Exists(ArgumentsFile));
                    DeployWithNetworkLicensePath(address);

                    Assert.Null(SpAgent.Configuration.DistributorBaseUri);
                    Assert.False(SettingsModel.User.UseNetworkLicences);
                    Assert.Null(Registry.CurrentUser.OpenSubKey(DockKey).GetValue("UseNetworkLicences"));
                }
            });
        }
    }
}
