/*
 * Starts the dock add-in through a host object built in the test and checks what the start leaves
 * behind. RunningHost may first write the sample app's registry key, then points the store at an
 * empty LocalServer, clears the shared ribbon, loads the class named in the dock's .addin and
 * raises the host's start events. The tests then read the ribbon, the registered event handlers
 * and the registry key. One test runs a sample menu command through the dock's command queue and
 * external event. Another follows the sample app's toolbar as it is built at start, hidden by the
 * toggle and shown again by a drop, with each state saved back to the key.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.Revit;
using Dalsara.plus4revitDock16.Views;
using Host;
using Microsoft.Win32;
using Tallenex.Dock.AppRemover.Model;
using Xunit;

namespace Dock.Tests
{
    /// <summary>
    /// Each test builds its RunningHost inside a using block, so the add-in shutdown, the store
    /// server and the registry key are undone even when an assert fails.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Key name of the sample app under the dock's app registry path; the tests also look the
        /// app up in the dock's installed apps by this value.
        /// </summary>
        const string SampleGuid = "1F0E2D3C-4B5A-4978-8695-A4B3C2D1E0F9";
        /// <summary>
        /// Folder of the test assembly; the dock's .addin, its assemblies and SampleAddin.dll are
        /// expected to lie in it side by side.
        /// </summary>
        static readonly string Bin = Path.GetDirectoryName(typeof(StartTests).Assembly.Location);
        static readonly string SampleKey = RegistyConstants.PathToKeys + "\\" + SampleGuid;

        /// <summary>
        /// The host's part, played by examples/Host: a new host (empty ribbon) starts the class the
        /// add-in's .addin names, then raises ApplicationInitialized and ViewActivated. The store
        /// address points at an empty local server. Disposing shuts the add-in down and removes the
        /// sample app's registry key.
        /// </summary>
        sealed class RunningHost : IDisposable
        {
            /// <summary>
            /// The same UIApplication is later expected back from UIApplicationModel and from the
            /// command run.
            /// </summary>
            public readonly UIApplication UIApplication = new UIApplication(new Application());
            public readonly UIControlledApplication Application;
            public readonly IExternalApplication AddIn;
            /// <summary>
            /// Its Files stay empty, so every store request gets a 404.
            /// </summary>
            readonly LocalServer store = new LocalServer();

            /// <summary>
            /// With null no sample key is written, so the dock finds no sample app; "True" or
            /// "False" registers it with that saved toolbar state.
            /// </summary>
            public RunningHost(string sampleToolbarVisible = null)
            {
                if (sampleToolbarVisible != null)
                {
                    // The values the dock reads to load the app: the folder with its assembly, the
                    // file name, the commerce type and the saved toolbar state, all stored as
                    // text.
                    RegistryKey key = Registry.CurrentUser.CreateSubKey(SampleKey);
                    key.SetValue("AppConfiguration", Bin);
                    key.SetValue("AssemblyName", "SampleAddin.dll");
                    key.SetValue("AppCommerceType", "Commercial");
                    key.SetValue("RevitToolbarIsVisible", sampleToolbarVisible);
                }
                // Written before the load, so the add-in reads this URL during its start.
                ThemeFile.Set("StoreUrl", store.BaseUrl + "AppStoreSource.xml");
                // The ribbon is shared static state; clearing it keeps tabs left by an earlier
                // test out of the ActiveTab and visibility checks.
                ComponentManager.Ribbon.Tabs.Clear();
                Application = new UIControlledApplication(UIApplication);
                AddIn = Program.Load(Path.Combine(Bin, "Dalsara.plus4revitDock16.addin"));

                // The start returns Failed in this environment (see TestHost); the ribbon, handler
                // and app-loading steps checked later run before the step that fails.
                Assert.Equal(Result.Failed, AddIn.OnStartup(Application));
                // Raised only after OnStartup has added its handlers, so the events reach them.
                Program.RaiseStartupEvents(Application, UIApplication);
            }

            public void Dispose()
            {
                // Also runs after HostStartsAndStopsTheAddIn has already shut the add-in down, so
                // in that test OnShutdown is called twice.
                AddIn.OnShutdown(Application);
                store.Dispose();
                // false: no exception when the key was never written (default constructor).
                Registry.CurrentUser.DeleteSubKeyTree(SampleKey, false);
            }
        }

        [Fact]
        public void HostStartsAndStopsTheAddIn()
        {
            using (RunningHost host = new RunningHost())
            {
                // The dock adds its tab and a panel named Dock holding exactly three push buttons,
                // in this order.
                Assert.Contains("TOOLS 4 BIM", host.Application.RibbonTabs);
                var buttons = host.Application.RibbonPanels.Single(p => p.Name == "Dock").GetItems().Cast<PushButton>().ToList();
                Assert.Equal(new[] { "ShowHideDock", "Options", "About" }, buttons.Select(b => b.Name));
                // The host creates the button's class from its assembly when clicked.
                foreach (PushButton button in buttons)
                    Assert.True(typeof(IExternalCommand).IsAssignableFrom(Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName)), button.ClassName);
                // One handler each for ApplicationInitialized and ViewActivated, and
                // UIApplicationModel keeps the host's UIApplication for later commands.
                Assert.Single(host.Application.ControlledApplication.ApplicationInitializedHandlers);
                Assert.Single(host.Application.ViewActivatedHandlers);
                Assert.Same(host.UIApplication, UIApplicationModel.UIApplication);

                host.AddIn.OnShutdown(host.Application);

                // Shutdown removes both handlers it added.
                Assert.Empty(host.Application.ControlledApplication.ApplicationInitializedHandlers);
                Assert.Empty(host.Application.ViewActivatedHandlers);
            }
        }

        [Fact]
        public void MenuCommandRunsFromTheQueueWithTheHostsApplication()
        {
            // Static field the sample command sets; reset so that a run from another test can't
            // satisfy the Same check.
            SampleAddin.HelloCommand.RanWith = null;
            using (RunningHost host = new RunningHost("False"))
            {
                // No toolbar asked for and a dock menu: no ribbon panel at start.
                Assert.DoesNotContain("Sample Tab", host.Application.RibbonTabs);
                // The sample app's dock menu, found by its key name: one group with one item.
                var item = InstalledAppsModel.FindApp(SampleGuid).Menu.MenuGroups.Single().MenuItems.Single();

                // What AppsMainWindow.XPlorerItem_Click does with the clicked item, past its WPF steps.
                var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(item.AssemblyPath).GetType(item.ClassName));
                // ExternalCommandData has no public constructor, so its non-public parameterless
                // one is invoked.
                var commandData = (ExternalCommandData)typeof(ExternalCommandData).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(null);
                commandData.Application = UIApplicationModel.UIApplication;
                string message = "";
                // The command is only queued; raising the external event drains the queue, so the
                // command runs with the host's UIApplication and the queue ends empty.
                CommandQueueController.Tasks.Enqueue(() => command.Execute(commandData, ref message, new ElementSet()));
                ExternalEventsController.RaiseSimplyEvent();

                Assert.Same(host.UIApplication, SampleAddin.HelloCommand.RanWith);
                Assert.Empty(CommandQueueController.Tasks);
            }
        }

        [Fact]
        public void AppToolbarIsBuiltByReflectionAtStartHiddenAndFloatedAgain()
        {
            // With the saved state "True", the dock builds the app's toolbar at start.
            using (RunningHost host = new RunningHost("True"))
            {
                Assert.Contains("Sample Tab", host.Application.RibbonTabs);
                Assert.Single(host.Application.RibbonPanels, p => p.Name == "Sample Panel");
                RibbonTab tab = ComponentManager.Ribbon.Tabs.Single(t => t.Id == "Sample Tab");
                Assert.Same(tab, ComponentManager.Ribbon.ActiveTab);
                // The key now also holds the panel and tab names the toolbar was built with.
                AssertSaved("True");

                SmartRevitAppModel app = InstalledAppsModel.FindApp(SampleGuid);
                // The toolbar toggle: from visible it hides both tab and panel and saves "False".
                AppRevitToolbarManager.CreateRevitToolbar.Execute(app);

                Assert.False(tab.IsVisible);
                Assert.False(tab.Panels.Single().IsVisible);
                AssertSaved("False");

                // The app dragged from the dock onto the host (AppsMainWindow's AppsPanel_MouseMove_1)
                // floats its toolbar: the same panel shown again, CreateMenu.Create not called twice.
                UIApplication.DoDragDrop(app, new LoadedFamilyDropHandler());

                // The drop shows the same tab and panel again, still with one Sample Panel, and
                // saves "True".
                Assert.True(tab.IsVisible);
                Assert.True(tab.Panels.Single().IsVisible);
                Assert.Single(host.Application.RibbonPanels, p => p.Name == "Sample Panel");
                AssertSaved("True");
            }
        }

        /// <summary>The toolbar state the dock keeps in the app's registry key.</summary>
        static void AssertSaved(string visible)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(SampleKey);
            // Reads the three values in this fixed order; after the toggle, for example, the
            // expected array is False, Sample Panel, Sample Tab.
            Assert.Equal(new[] { visible, "Sample Panel", "Sample Tab" }, new[] { "RevitToolbarIsVisible", "RevitToolbarPanelName", "RevitToolbarTabName" }.Select(n => key.GetValue(n)));
        }
    }
}
