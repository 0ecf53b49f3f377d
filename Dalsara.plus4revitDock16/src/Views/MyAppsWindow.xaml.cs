/*
 * Shows the user's own apps (those trial, activated or installed) in a sorted list grouped by tool
 * group, with a detail panel for the selected app. It also offers a command that installs every
 * missing app of one group. BindData wraps the shared app list from ApplicationControllers in a
 * filtered view and rebuilds it whenever the controllers raise AppsReloaded. The page also reacts
 * to ActivateAppClick by selecting and focusing the activation box for the given app. Both
 * handlers are attached while the page is shown and detached when it unloads. Install and
 * selection requests are handed back to ApplicationControllers.
 */
using Tallenex.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock16.Models.AppStore;
using Dalsara.plus4revitDock16.Utils;
using Dalsara.plus4revitDock16.Views.Activation;
using Dalsara.plus4revitDock16.Views.Themes;
using Dalsara.plus4revitDock16.Views.WPF;
using Dalsara.plus4revitDock16.Views.WPF.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>
    /// Interaction logic for MyAppsWindow.xaml
    /// </summary>
    public partial class MyAppsWindow : Page
    {
        /// <summary>
        /// Backing field for InstallAll; it stays null until the getter first runs, unless the
        /// setter replaces it.
        /// </summary>
        private ICommand _installAll = null;


        private static string lastTabSelected = "tabStore";


        /// <summary>
        /// View over ApplicationControllers.MyApps.MyApps that holds the filter, sort and grouping;
        /// BindData replaces it on each reload.
        /// </summary>
        private AutoRefreshableCollectionViewSource purchuasedApps = null;
        /// <summary>
        /// MyAppsWindow_PropertyChanged calls UpdateTarget on this only when it is not null.
        /// </summary>
        private BindingExpressionBase bindingPurchuasedExpression = null;


        public ICommand InstallAll
        {
            get
            {
                if (_installAll == null)
                {
                    // The command forwards its parameter unchanged, so the binding must pass the
                    // object[] pair that InstallAllAppsForToolGroup expects.
                    _installAll = new RelayCommand((param) => this.InstallAllAppsForToolGroup(param));
                }
                return _installAll;
            }
            set
            {
                _installAll = value;
            }
        }


        #region CreateMethods

        public MyAppsWindow()
        {            
            this.InitializeComponent();

            // Subscribed before the first BindData so a reload raised during construction still
            // rebinds. Both handlers are removed in Page_Unloaded (without that the static events
            // would keep this page alive) and added again in Page_Loaded_1.
            ApplicationControllers.AppsReloaded += RefreshBindings;
            // Builds the grouped view before the page is shown, so the list has data on first
            // render.
            this.BindData();
            ApplicationControllers.ActivateAppClick += ActivateAppClick;
        }

        /// <summary>
        /// Called on every AppsReloaded. It swallows any exception so a failed rebind does not
        /// reach the code that raised the event.
        /// </summary>
        public void RefreshBindings()
        {
            try
            {
                this.BindData();
            }
            catch { }
        }

        private void BindData()
        {
            try
            {
                // Each call wraps the current MyApps collection in a fresh view source, so groups
                // and sort order are rebuilt from scratch rather than added to the previous view.
                this.purchuasedApps = new AutoRefreshableCollectionViewSource(ApplicationControllers.MyApps.MyApps);
                // Set before the view becomes the DataContext, so the list never shows apps the
                // filter would reject.
                this.purchuasedApps.Filter = this.IsActivatedApp;
                this.PurchasedAppsPanel.DataContext = this.purchuasedApps;
                // Sorting by the group key first keeps each tool group's items together and orders
                // the groups by name; AppName then orders apps within a group.
                this.purchuasedApps.SortDescriptions.Add(new SortDescription("ToolGroupForMyTools", ListSortDirection.Ascending));
                this.purchuasedApps.SortDescriptions.Add(new SortDescription("AppName", ListSortDirection.Ascending));

                // These groups are the CollectionViewGroups that InstallAllAppsForToolGroup
                // searches by name.
                this.purchuasedApps.GroupDescriptions.Add(new PropertyGroupDescription("ToolGroupForMyTools"));
            }
            catch { }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="param"></param>
        public void InstallAllAppsForToolGroup(object param)
        {
            try
            {
                object[] pars = param as object[];
                // Expects a two-element array: [0] is the tool group name and [1] is the grouped
                // ListCollectionView. Any other shape does nothing.
                if (pars != null && pars.Length > 0 && pars.Length == 2 && pars[0] != null)
                {
                    string toolGroupString = pars[0].ToString();
                    if (!string.IsNullOrWhiteSpace(toolGroupString))
                    {
                        ListCollectionView cv = pars[1] as ListCollectionView;
                        // Group names are compared in lower case, so a parameter "walls" matches a
                        // group named "Walls".
                        if (cv != null && cv.Groups != null && cv.Groups.Count > 0 && cv.Groups.Any(g => (g is CollectionViewGroup) && (g as CollectionViewGroup).Name != null && (g as CollectionViewGroup).Name.ToString().ToLower() == toolGroupString.ToLower()))
                        {
                            CollectionViewGroup group = cv.Groups.FirstOrDefault(g => (g is CollectionViewGroup) && (g as CollectionViewGroup).Name != null && (g as CollectionViewGroup).Name.ToString().ToLower() == toolGroupString.ToLower()) as CollectionViewGroup;
                            if (group != null && group.Items != null && group.ItemCount > 0)
                            {
                                // Keeps apps that are not Installed and not waiting for a restart.
                                // The query is deferred, so each later Count, FirstOrDefault or
                                // ToList re-reads the group and the restart state. For example, a
                                // group of three apps with one Installed and one in restart state
                                // yields one app.
                                IEnumerable<AppDescription> appsToInstall = group.Items.Where(x => x != null && x is AppDescription && (x as AppDescription).AppInstallStatus != AppStoreStatus.Installed && !ApplicationControllers.IsAppInRestartState((x as AppDescription).AppGUID)).Select(x => x as AppDescription);


                                if (appsToInstall != null && appsToInstall.Count()>0)
                                {
                                    // The waiting overlay is shown before either path; a throw
                                    // replaces it with the error message.
                                    ModalContentMessageBoxUtils.ShowProgressWaiting();

                                    // One missing app goes through the same path as a single
                                    // click. Two or more are passed as one list to
                                    // InstallAppsClicked.
                                    if (appsToInstall.Count() == 1)
                                    {
                                        try
                                        {
                                            ApplicationControllers.AppClicked(appsToInstall.FirstOrDefault());
                                            return;
                                        }
                                        catch (Exception ex)
                                        {
                                            ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            ApplicationControllers.InstallAppsClicked(appsToInstall.ToList());
                                            return;
                                        }
                                        catch (Exception ex)
                                        {
                                            ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                                            return;
                                        }
                                    }
                                }

                                // Reached only when a matching group exists but every app in it is
                                // installed or waiting for a restart.
                                ModalContentMessageBoxUtils.ShowMessage("No missing tools were found for installation");
                            }
                        }
                    }
                }
            }
            catch
            { return; }
        }
        #endregion

        
        #region Events

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyAppsWindow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e != null)
                {
                    // A change in ActivationStatus can move an app into or out of the filter, so
                    // the view is refreshed to re-run IsActivatedApp on every item.
                    if (e.PropertyName == "ActivationStatus")
                    {
                        this.purchuasedApps.Refresh();
                        if (this.bindingPurchuasedExpression != null)
                        {
                            this.bindingPurchuasedExpression.UpdateTarget();
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Apps_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The app identifier comes from the Tag of the Grid that contains the button. A
                // different parent type or a null Tag throws, and the catch swallows the
                // exception.
                string buttonTag = ((Grid)((Button)sender).Parent).Tag.ToString();
                if (!string.IsNullOrWhiteSpace(buttonTag))
                {
                    // The app is looked up in the available shop apps, not in the page's MyApps
                    // list, before it goes to AppClicked.
                    AvailableApps availabelApps = ApplicationControllers.MyApps.GetAvailableShopApps();
                    if (availabelApps != null)
                    {
                        AppDescription availabelApp = availabelApps.FindApp(buttonTag);
                        if (availabelApp != null)
                        {
                            ApplicationControllers.AppClicked(availabelApp);
                        }
                    }
                }
            }
            catch
            { }
        }
        
        #endregion


        #region Filters

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        public bool IsActivatedApp(object obj)
        {
            // Predicate used as the view's Filter in BindData. It accepts an app that is trial or
            // activated, or one that is installed. A non-AppDescription item or a throwing check
            // yields false.
            try
            {
                AppDescription app = obj as AppDescription;
                if (app != null)
                {
                    if (IsActivatedApp(app) || app.IsAppInstalled())
                    {
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void IsActivatedApp(object sender, FilterEventArgs e)
        {
            // FilterEventArgs form of the same rule, usable from a CollectionViewSource Filter
            // event in XAML.
            try
            {
                AppDescription app = e.Item as AppDescription;
                if (app != null)
                {
                    if (IsActivatedApp(app) || app.IsAppInstalled())
                    {
                        e.Accepted = true;
                        return;
                    }
                }
            }
            catch { }

            e.Accepted = false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="app"></param>
        private static bool IsActivatedApp(AppDescription app)
        {
            // Trial and activated apps both pass. IsTrialApp below accepts only the trial case.
            return app.IsAppTrialOrActivated();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void IsTrialApp(object sender, FilterEventArgs e)
        {
            try
            {
                AppDescription app = e.Item as AppDescription;
                if (app != null)
                {
                    if (app.IsAppTrial())
                    {
                        e.Accepted = true;
                        return;
                    }
                }
            }
            catch { }

            e.Accepted = false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void IsNotActivatedApp(object sender, FilterEventArgs e)
        {
            // Runs the activated-or-installed filter first so that its result in e.Accepted can be
            // inverted below.
            IsActivatedApp(sender, e);
            bool IsInstalled = false;
            AppDescription app = e.Item as AppDescription;
            if (app != null)
            {
                if (app.AppInstallStatus == AppStoreStatus.Installed || app.AppInstallStatus == AppStoreStatus.UpdateAvailable)
                {
                    IsInstalled = true;
                }
            }

            // Accepts only apps that are installed (Installed or UpdateAvailable) and not
            // accepted by IsActivatedApp, so installed tools that are neither trial nor activated
            // end up here.
            e.Accepted = (e.Accepted == true) ? false : (IsInstalled == true);
        }
        #endregion


        #region Visual Events

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExpanderExpandedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                Expander exp = sender as Expander;
                // The Expander's row in the nearest ancestor Grid is resized. The range check
                // skips Grids whose row count does not cover that row index.
                Grid rootGrid = VisualTreeUtils.FindAncestor<Grid>(exp);
                int rowtIndex = Grid.GetRow(exp);
                if (rootGrid.RowDefinitions.Count > rowtIndex && rowtIndex >= 0)
                {
                    // An expanded section takes a star share of the remaining height; a collapsed
                    // one shrinks to its header size.
                    rootGrid.RowDefinitions[rowtIndex].Height = exp.IsExpanded ? new GridLength(1.0, GridUnitType.Star) : GridLength.Auto;
                }
            }
            catch { }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private double GetControlsHeightWithoutStetch(Control control)
        {
            // Stays -1 when measuring throws, so callers can tell a failed measurement from a real
            // height.
            double height = -1;
            try
            {
                // Top alignment with a forced layout pass gives the control's natural height
                // instead of the stretched one. Stretch is then restored with a second layout
                // pass.
                control.VerticalAlignment = VerticalAlignment.Top;
                control.UpdateLayout();
                height = control.ActualHeight;
                control.VerticalAlignment = VerticalAlignment.Stretch;
                control.UpdateLayout();
            }
            catch
            { }
            return height;
        }

        public void myToolsListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Bind only from the listview SelectionChanged, and not a bubbeled SelectionChanged from the ListView's contents (which may include a combo box).
            if (e.Source is ListView)
            {
                // Called only for the ListView's own selection change, so the description panel
                // follows the selected app.
                SetAppDescriptionVisibility();
            }
        }

        private void SetAppDescriptionVisibility()
        {
            // With no selection the whole description panel is hidden rather than left showing the
            // previous app.
            if (this.PurchasedAppsPanel.SelectedItem == null)
            {
                this.appDescriptionPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                // The activation box is hidden on each new selection; it reappears only through
                // code outside this method.
                this.activateToolTextBox.Visibility = Visibility.Hidden;
                this.appDescriptionPanel.Visibility = Visibility.Visible;
                // Selected item becomes the panel's DataContext, so its bindings show that app's
                // details.
                this.appDescriptionPanel.DataContext = this.PurchasedAppsPanel.SelectedItem;
            }
        }

        /// <summary>
        /// Scrolls the ScrollViewer by two lines per mouse wheel step
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer tempScrollViewer = sender as ScrollViewer;
            // A positive Delta scrolls up. Zero or a negative Delta scrolls down two lines.
            if (e.Delta > 0)
            {
                tempScrollViewer.LineUp();
                tempScrollViewer.LineUp();
            }
            else
            {
                tempScrollViewer.LineDown();
                tempScrollViewer.LineDown();
            }
            // Marking the event handled stops the ScrollViewer's own wheel scrolling, so only
            // these two line steps apply.
            e.Handled = true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="app"></param>
        public void ActivateAppClick(AppDescription app)
        {

            if (app != null)
            {
                // The app is looked up again by AppGUID so the selected object is the instance
                // held in MyApps, which is the one the list contains.
                this.PurchasedAppsPanel.SelectedItem = ApplicationControllers.MyApps.FindApp(app.AppGUID);
                this.PurchasedAppsPanel.ScrollIntoView(this.PurchasedAppsPanel.SelectedItem);
                this.appDescriptionExpanderHeader.IsExpanded = true;
                // Blue one-pixel border marks the activation box that the user is expected to fill
                // in.
                this.myToolsActivateToolTextBox.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 255));
                this.myToolsActivateToolTextBox.BorderThickness = new Thickness(1);
                this.myToolsActivateToolTextBox.Focusable = true;
                // Logical focus inside the box's focus scope and keyboard focus are both set, so
                // typing goes straight into the inner activationTextBox.
                System.Windows.Input.FocusManager.SetFocusedElement(this.myToolsActivateToolTextBox, this.myToolsActivateToolTextBox.activationTextBox);
                Keyboard.Focus(this.myToolsActivateToolTextBox.activationTextBox);
            }
        }
        #endregion

        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            // The description panel starts hidden until SetAppDescriptionVisibility sees a
            // selection.
            this.appDescriptionPanel.Visibility = Visibility.Hidden;

            ThemeManager.ApplyCurrentTheme(this);

            // Page_Unloaded removed these handlers; a page shown again takes them back, each once.
            ApplicationControllers.AppsReloaded -= RefreshBindings;
            ApplicationControllers.AppsReloaded += RefreshBindings;
            ApplicationControllers.ActivateAppClick -= ActivateAppClick;
            ApplicationControllers.ActivateAppClick += ActivateAppClick;
            
            // Raised after both handlers are attached, so a reload triggered by this event reaches
            // RefreshBindings.
            ApplicationControllers.RaiseStoreTabLoaded();
        }

        private void Page_Initialized_1(object sender, EventArgs e)
        {
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.AppsReloaded -= RefreshBindings;
            ApplicationControllers.ActivateAppClick -= ActivateAppClick;
            // Releases the page's DataContext once the page leaves the visual tree.
            this.DataContext = null;
            GC.SuppressFinalize(this);
            GC.Collect();
        }
    }
}
