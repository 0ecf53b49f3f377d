/*
 * Lists the installed apps in AppsPanel and builds, for the chosen app, a collapsible command menu
 * in MenuPanel. Clicking a menu item loads the command's assembly by reflection and queues it on
 * CommandQueueController, then raises an external event. UiStateModel keeps the active app GUID
 * and the last expanded group header, so RestoreUiState can rebuild the menu on construction,
 * after an uninstall and when an app is hidden. Dragging within the list reorders LoadedApps.
 * Dragging out of it hands the app to Revit's drag-and-drop, and LoadedFamilyDropHandler then
 * floats that app's toolbar.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16.Controllers;
using System.Windows.Media;
using Ac.AppApi.Controllers.Interfaces;
using Ac.AppApi.Models.Menu;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Utils;
using ZonaTools.XPlorerBar;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Windows.Controls;
using Tallenex.Dock.Api.Model.Apps;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Keyboard = System.Windows.Input.Keyboard;
using MessageBox = System.Windows.Forms.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Color = System.Windows.Media.Color;
using Dalsara.plus4revitDock16.Views.Themes;
using ListBox = System.Windows.Controls.ListBox;
using DragDropEffects = System.Windows.DragDropEffects;
using Dalsara.plus4revitDock16.Views.Controls;
using XPlorerItem = ZonaTools.XPlorerBar.XPlorerItem;


namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>
    /// Lógica de interacción para AppsMainWindow.xaml
    /// </summary>
    public partial class AppsMainWindow : Page
    {
        #region Constructor

        /// <summary>
        /// The helper runs before InitializeComponent so the assemblies behind XPlorerItem,
        /// DefaultDropHandler and the toolkit RichTextBox are loaded before the XAML that
        /// references them is parsed.
        /// </summary>
        public AppsMainWindow()
        {
            LoadReferencesForWPFHack();
            InitializeComponent();

            LoadApps();

            // After an uninstall the menu is rebuilt from the saved state. If the saved app can no
            // longer be found, CreateSubMenuFromAppGuid clears MenuPanel.
            ApplicationControllers.AfterUninstall = RestoreUiState;
            // Restores the UI when an app is hidden, so a menu for an app that is no longer
            // visible gets cleared.
            InstalledAppsModel.LoadedApps.ItemPropertyChanged += LoadedApps_ItemPropertyChanged;
        }

        private static void LoadReferencesForWPFHack()
        {
            // The instances are thrown away; constructing them only forces their assemblies to
            // load.
            new XPlorerItem();
            new DefaultDropHandler();
            new Microsoft.Windows.Controls.RichTextBox();
        }

        private void LoadedApps_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only a change that makes an app invisible triggers a restore. If that app is the
                // active one, its menu is cleared. Otherwise BindCommands returns early because
                // the shown menu still matches.
                if (e.PropertyName == "IsVisibleInAppWindow")
                {
                    var app = sender as SmartRevitAppModel;
                    if (app != null && !app.IsVisibleInAppWindow)
                    {
                        RestoreUiState();
                    }
                }
            }
            catch { }

        }
        /// <summary>
        /// Free-tool items go through a client-info check first. When ClientInfo has errors, the
        /// command runs only if the prompt returns true; otherwise it runs at once.
        /// </summary>
        async void FreeXPlorerItem_Click(object sender, RoutedEventArgs e)
        {
            if (ClientInfo.ClientInfoSingleton.HasErrors())
            {
                if (await ModalContentMessageBoxUtils.ShowFreeToolClientInfo())
                    XPlorerItem_Click(sender, e);
            }
            else
                XPlorerItem_Click(sender, e);
        }


        /// <summary>
        /// Turns selection retrieval off before launching. The queued SetSelection below puts the
        /// saved selection back before the command itself runs, and turns retrieval on again.
        /// </summary>
        void XPlorerItem_Click(object sender, RoutedEventArgs e)
        {
            DockController.SmartRevitDock.AllowSelectionRetrieve = false;
            try
            {
                // A sender that is not an XPlorerItem makes the cast throw, and the catch below
                // turns selection retrieval back on.
                var xitem = (XPlorerItem)e.OriginalSource;
                // BindCommands sets each item's DataContext to its DockableMenuItem, which carries
                // the assembly path and class name used below.
                var menuItem = xitem.DataContext as DockableMenuItem;

                if (menuItem != null)
                {
                    var assembly = Assembly.LoadFrom(menuItem.AssemblyPath);
                    // GetType returns null for an unknown class name, and CreateInstance then
                    // throws, so a wrong name ends in the error message rather than a crash.
                    var type = assembly.GetType(menuItem.ClassName);
                    object startInstance = System.Activator.CreateInstance(type);

                    ISmartRevitAppWithResult startInstanceDockApi = null;
                    IExternalCommand startInstanceRevitAPI = null;

                    // The Dock API interface is tested first, so an object implementing both
                    // interfaces runs through Start only. An object implementing neither gets just
                    // the selection-restore task queued.
                    if (startInstance is ISmartRevitAppWithResult)
                        startInstanceDockApi = (ISmartRevitAppWithResult)startInstance;
                    else if (startInstance is IExternalCommand)
                        startInstanceRevitAPI = (IExternalCommand)startInstance;


                    try
                    {
                        // Moves focus to the Revit ribbon; any failure here is ignored so the
                        // launch continues.
                        Autodesk.Windows.ComponentManager.Ribbon.Focus();
                    }
                    catch { }

                    CommandQueueController.Tasks.Enqueue(new Action(() =>
                    {
                        DockController.SetSelection(DockController.SmartRevitDock._selectedIds);
                        DockController.SmartRevitDock.AllowSelectionRetrieve = true;
                    }));

                    if (startInstanceDockApi != null)
                    {
                        CommandQueueController.Tasks.Enqueue(new Action(() =>
                        {
                            startInstanceDockApi.Start(UIApplicationModel.UIApplication);
                        }));
                    }
                    else if (startInstanceRevitAPI != null)
                    {
                        string tmpMessage = "";
                        // ExternalCommandData has no public constructor, so its non-public
                        // parameterless instance constructor is invoked by reflection. Only
                        // Application is filled in before the command is given the object.
                        var constructor = typeof(ExternalCommandData).GetConstructor(
                            BindingFlags.NonPublic | BindingFlags.Instance,
                            null, new Type[] { }, null);
                        var commandData = (ExternalCommandData)constructor.Invoke(null);
                        commandData.Application = UIApplicationModel.UIApplication;

                        CommandQueueController.Tasks.Enqueue(new Action(() =>
                        {
                            // The message is captured in the closure and the returned Result is
                            // discarded. The command receives an empty ElementSet.
                            startInstanceRevitAPI.Execute(commandData, ref tmpMessage, new ElementSet());
                        }));
                    }


                    // Nothing queued above runs inside this click handler. The external event is
                    // raised here, and focus then goes back to the Revit window.
                    ExternalEventsController.RaiseSimplyEvent();
                    ExternalEventsController.GiveFocusToRevitWindow();
                }
            }
            catch (Exception ex)
            {
                // On failure the queued restore may never have been added, so retrieval is
                // re-enabled here so selection tracking does not stay off.
                DockController.SmartRevitDock.AllowSelectionRetrieve = true;
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        #endregion
        /// <summary>
        /// With no loaded apps nothing is restored, and MenuPanel keeps whatever the XAML gave it.
        /// </summary>
        public void LoadApps()
        {
            if (InstalledAppsModel.LoadedApps.Count > 0)
            {
                RestoreUiState();
            }
        }

        /// <summary>
        /// Rebuilds the saved app's menu, selects that app in the list, then expands the section
        /// whose header text exactly equals the saved header. Only the first XPlorerBar found is
        /// searched, and all errors are swallowed.
        /// </summary>
        private void RestoreUiState()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(UiStateModel.ActiveAppGuid))
                {
                    CreateSubMenuFromAppGuid(UiStateModel.ActiveAppGuid);
                    SelectAppInListView(UiStateModel.ActiveAppGuid);

                    if (!string.IsNullOrWhiteSpace(UiStateModel.ActiveMenuGroupHeader))
                    {
                        foreach (var child in MenuPanel.Children)
                        {
                            // BindCommands puts the bar inside a Border.
                            var bar = child is Border ? ((Border)child).Child : child;
                            if (bar is XPlorerBar)
                            {
                                var menuBar = (XPlorerBar)bar;
                                if (menuBar == null) break;
                                foreach (var menuItem in menuBar.Items)
                                {
                                    if (menuItem is XPlorerSection)
                                    {
                                        var menuGroup = (XPlorerSection)menuItem;
                                      
                                        if ((menuGroup.Header.ToString()) == UiStateModel.ActiveMenuGroupHeader)
                                        {
                                            menuGroup.IsExpanded = true;
                                            break;
                                        }
                                    }
                                }
                                // Stops after the first bar, whether or not a matching section was
                                // found.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Selects the app only when the list is bound. An unknown GUID leaves the current
        /// selection unchanged.
        /// </summary>
        private void SelectAppInListView(string appGuid)
        {
            try
            {
                if (AppsPanel.ItemsSource != null)
                {
                    var app = InstalledAppsModel.FindApp(appGuid);
                    if (app != null)
                    {
                        AppsPanel.SelectedItem = app;
                    }
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// Queues a selection restore without raising the external event, so it runs with the next
        /// batch of queued tasks. It then shows the clicked app's menu.
        /// </summary>
        private void App_Click(object sender, EventArgs e)
        {
            try
            {
                if(sender != null)
                {
                    // A sender that is not a ListViewItem throws here, and the catch ignores the
                    // click.
                    var item = (ListViewItem)sender;
                    if(item != null)
                    {
                        var appCandidate = item.Content as AppDescription;
                        if(appCandidate != null)
                        {
                            CommandQueueController.EnqueueTask(new Action(() =>
                            {
                                DockController.SetSelection(DockController.SmartRevitDock._selectedIds);
                            }));

                            CreateSubMenuFromAppGuid(appCandidate.AppGUID);

                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// Only a visible app becomes active and is saved in UiStateModel.ActiveAppGuid. An unknown
        /// or hidden app clears the menu but leaves the saved GUID and MenuPanel.Tag as they were.
        /// </summary>
        private void CreateSubMenuFromAppGuid(string appGuid)
        {
            try
            {
                var app = InstalledAppsModel.FindApp(appGuid);
                if (app != null)
                {
                    if (app.IsVisibleInAppWindow)
                    {
                        UiStateModel.ActiveAppGuid = appGuid;
                        BindCommands(app);
                    }
                    else
                    {
                        //clean menu, cannot find
                        MenuPanel.Children.Clear();
                    }

                }
                else
                {
                    //clean menu, cannot find
                    MenuPanel.Children.Clear();
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }


        /// <summary>
        /// It creates the button tree and the click events to excecute the app command
        /// </summary>
        /// <param name="oSmartRevitAppModel"></param>
        private void BindCommands(SmartRevitAppModel oSmartRevitAppModel)
        {
            // Skips the rebuild when the same app's menu is already shown, which keeps its
            // expanded section. After any Clear the child count is 0, so a stale Tag still allows
            // a rebuild: if Tag is "A" and the menu was cleared, selecting A builds it again.
            try
            {

                //si es el mismo no refrescamos el menú del dock
                if (MenuPanel.Tag != null && MenuPanel.Tag.ToString() == oSmartRevitAppModel.AppGUID && MenuPanel.Children.Count > 0)
                    return;

                //limpiamos el menú y lo llenamos con Info para la app seleccionada
                MenuPanel.Children.Clear();
                MenuPanel.HorizontalAlignment = HorizontalAlignment.Stretch;

                //creamos el borde dentro de donde se alojarán todos los botones y secciones
                var appBorder = new Border();
                appBorder.HorizontalAlignment = HorizontalAlignment.Stretch;
                // If the resource is missing, TryFindResource gives null and the border has no
                // background.
                appBorder.Background = TryFindResource("PrimaryColorBackgroundBrush") as SolidColorBrush;
                appBorder.Padding = new Thickness(0, 3, 0, 0);
                //
                //Agregamos descripción e información general del plug-in
                //
                var menuHeader = new MenuHeader();
                menuHeader.DataContext = oSmartRevitAppModel;
                menuHeader.HorizontalAlignment = HorizontalAlignment.Stretch;
                menuHeader.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                menuHeader.toolNameLabel.Text = oSmartRevitAppModel.AppName;
                if (!string.IsNullOrWhiteSpace(oSmartRevitAppModel.HelpUrl))
                {
                    // Help and About both open HelpUrl with Process.Start. Neither gets a handler
                    // when the URL is blank.
                    menuHeader.helpButton.Click += ((object sender, RoutedEventArgs e) => { System.Diagnostics.Process.Start(oSmartRevitAppModel.HelpUrl); });
                    menuHeader.aboutButton.Click += ((object sender, RoutedEventArgs e) => { System.Diagnostics.Process.Start(oSmartRevitAppModel.HelpUrl); });
                }

                //
                //Creamos una barra en la que alojaremos todo
                //
                var explorerBar = new XPlorerBar
                {
                    Name = "ExplorerBar",
                    VerticalAlignment = VerticalAlignment.Stretch,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                    Width = double.NaN
                };
                // Only one section can be open at a time in this bar.
                ZonaTools.XPlorerBar.ThemeManager.SetTheme(explorerBar, "AgaLunaBased");
                explorerBar.AllowMultipleExpands = false;

                explorerBar.Items.Add(menuHeader);

                //
                //Verificamos si la app está activa, de ser así cargamos su menú.
                //
                if (oSmartRevitAppModel.IsAppTrialOrActivated())
                {
                    // Menus are loaded lazily on the first bind. A load error is swallowed and
                    // leaves Menu null, so only the header is shown.
                    if (oSmartRevitAppModel.Menu == null)
                    {
                        try
                        {
                            DocableMenuLoader.LoadMenus(oSmartRevitAppModel);
                        }
                        catch { }
                    }
                    if (oSmartRevitAppModel.Menu != null)
                    {
                        // The counter marks the first group so it is expanded by default.
                        // RestoreUiState may later expand the saved group instead.
                        int i = 0;
                        //sections
                        foreach (DocableMenuGroup menuGroup in oSmartRevitAppModel.Menu.MenuGroups)
                        {
                            var section = new XPlorerSection();
                            section.Expanded += MenuGroup_Expanded;
                            // The header text is the key that MenuGroup_Expanded saves and
                            // RestoreUiState matches, so two groups with the same text cannot be
                            // told apart.
                            section.Header = menuGroup.Definition.Text;
                            var stackPanel = new StackPanel();
                            stackPanel.Orientation = Orientation.Vertical;

                            i++;
                            if (i == 1)
                            {
                                section.IsExpanded = true;
                            }
                            //
                            //buttons
                            //
                            foreach (DockableMenuItem menuItem in menuGroup.MenuItems)
                            {

                                var item = new XPlorerItem
                                {
                                    DataContext = menuItem,
                                    ItemText = menuItem.Text.Replace(Environment.NewLine, " ")
                                };
                                // Items of free apps get the handler with the client-info check;
                                // all other items launch directly.
                                if (oSmartRevitAppModel.AppCommerceType == AppCommercialType.Free)
                                {
                                    item.Click += FreeXPlorerItem_Click;
                                }
                                else
                                {
                                    item.Click += XPlorerItem_Click;
                                }
                                stackPanel.Children.Add(item);
                            }
                            section.Content = stackPanel;
                            explorerBar.Items.Add(section);
                        }
                    }
                }
                else
                {
                    menuHeader.toolNameLabel.Text = menuHeader.toolNameLabel.Text.ToString();
                    menuHeader.helpButton.Visibility = Visibility.Collapsed;
                }

                appBorder.Child = explorerBar;
                MenuPanel.Children.Add(appBorder);
                // Records which app the panel now shows, for the early-return check at the top.
                MenuPanel.Tag = oSmartRevitAppModel.AppGUID;
            }
            catch (Exception)
            {
                //ignored
            }
        }

        private void MenuGroup_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                var section = (XPlorerSection)sender;
                if (section != null)
                {
                    // Saves the opened section's header so RestoreUiState can expand it again
                    // later.
                    UiStateModel.ActiveMenuGroupHeader = section.Header.ToString();
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// Starts a Move drag with the app as data. DoDragDrop blocks until the drag ends, and only
        /// then is the item selected.
        /// </summary>
        private void AppsPanel_PreviewMouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.ListBoxItem)
            {
                //
                //allow to free drag the palette 
                //
                var appExtItem = sender as ListBoxItem;
                System.Windows.DragDrop.DoDragDrop(appExtItem, appExtItem.DataContext, System.Windows.DragDropEffects.Move);
                appExtItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Reorders LoadedApps by inserting a second reference and then removing the original. This
        /// assumes AppsPanel.Items has the same order as LoadedApps.
        /// </summary>
        private void AppsPanel_Drop_1(object sender, System.Windows.DragEventArgs e)
        {
            var droppedData = e.Data.GetData(typeof(SmartRevitAppModel)) as SmartRevitAppModel;
            var target = ((System.Windows.Controls.ListBoxItem)(sender)).DataContext as SmartRevitAppModel;

            int oldIndex = AppsPanel.Items.IndexOf(droppedData);
            int targetIndex = AppsPanel.Items.IndexOf(target);

            // Moving down inserts after the target and then removes the original. Example: old 1,
            // target 3: insert at 4, remove 1, and the app ends at index 3.
            if (oldIndex < targetIndex)
            {
                InstalledAppsModel.LoadedApps.Insert(targetIndex + 1, droppedData);
                InstalledAppsModel.LoadedApps.RemoveAt(oldIndex);
            }
            else
            {
                // Moving up, the insert shifts the original one slot down, so it is removed at
                // old+1. Example: old 3, target 1: insert at 1, remove 4, and the app ends at 1.
                // Dropping on itself inserts and then removes next to it, leaving the list
                // unchanged.
                int removeIndex = oldIndex + 1;
                if ((InstalledAppsModel.LoadedApps.Count + 1) > removeIndex)
                {
                    InstalledAppsModel.LoadedApps.Insert(targetIndex, droppedData);
                    InstalledAppsModel.LoadedApps.RemoveAt(removeIndex);
                }
            }
        }

        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Applies the current theme before giving the list keyboard focus.
            Themes.ThemeManager.ApplyCurrentTheme(this);
            //
            // give keyboard back to the list, priority! if not press 'TAB' key twice, one time to the menu and one 
            // time to AppsPanel
            //
            Keyboard.Focus(AppsPanel);
        }

        /// <summary>
        /// While the left button is held, every mouse move starts Revit's drag-and-drop with the
        /// app as data. A drop inside Revit then calls LoadedFamilyDropHandler.Execute.
        /// </summary>
        private void AppsPanel_MouseMove_1(object sender, MouseEventArgs e)
        {
            //Free Drag control over WPF dock
            try
            {
                bool isDown = e.LeftButton == MouseButtonState.Pressed;

                if (isDown)
                {
                    ListBoxItem item = sender as ListBoxItem;

                    var data = item.DataContext as SmartRevitAppModel;
                    if (data != null)
                    {
                        var familyDropHandler = new LoadedFamilyDropHandler();

                        UIApplication.DoDragDrop(data, familyDropHandler);
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
            // Left unhandled so other handlers on the item still receive the move.
            e.Handled = false;

        }

        private void Page_KeyDown_1(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //
            // Bypass to reset anyselection
            //
            if (e.Key == Key.Oem3)
            {
                MenuPanel.Children.Clear();
                AppsPanel.UnselectAll();
            }
            
        }
    }

    /// <summary>
    /// Revit calls Execute when an app dragged from AppsPanel is dropped on it; the app's toolbar
    /// is made floating. Any other dropped data is ignored, and errors are swallowed.
    /// </summary>
    public class LoadedFamilyDropHandler : Autodesk.Revit.UI.IDropHandler
    {
        public void Execute(UIDocument document, object data)
        {
            try
            {
                var droppedApp = data as SmartRevitAppModel;
                if (droppedApp != null)
                {
                    droppedApp.ToolbarManager.SetFloating(droppedApp);
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }
    }
}
