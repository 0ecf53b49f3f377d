/*
 * Shows the store's apps in a WPF page. BindData takes the app list from
 * ApplicationControllers.MyApps and wraps it in a CollectionViewSource. That view filters through
 * UserFilter, sorts by tool group, then priority within the group, then name, and groups by
 * ToolGroup before becoming the page's DataContext. When no list comes back, BindData shows the
 * offline panel with the connection error instead. Filter-model changes, an app's ActivationStatus
 * change and the controller's AppsReloaded event all refresh or rebind that view. Page_Loaded and
 * Page_Unloaded attach and detach the controller handlers and clear the DataContext, so a page
 * shown again subscribes once and rebinds.
 */
using System;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>
    /// Store page listing the available apps grouped by tool group.
    /// </summary>
    public partial class AppStoremainWindow : Page
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the command that installs all apps of a tool group
        /// </summary>
        public System.Windows.Input.ICommand InstallAll
        {
            get
            {
                // The command is created on first read. A value given through the setter is
                // returned instead, unless it is null, in which case a new RelayCommand replaces
                // it.
                if (_installAll == null)
                {
                    // The command parameter is passed through unchanged and is expected as the
                    // two-element array described on InstallAllAppsForToolGroup.
                    _installAll = new WPF.RelayCommand((param) => InstallAllAppsForToolGroup(param));
                }
                return _installAll;
            }
            set { this._installAll = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AppStoremainWindow" /> class.
        /// </summary>
        public AppStoremainWindow()
        {

            // This must run before BindData, because BindData uses named elements such as
            // appStoreScrollViewer and stackPanelOffline that exist only after
            // InitializeComponent.
            InitializeComponent();

            // Page_Loaded removes this handler before adding it again, so the subscription made
            // here and the one made on load do not stack.
            ApplicationControllers.AppsReloaded += RefreshBindings;

            // Binding here gives the page a DataContext before it loads. Page_Loaded rebinds only
            // when the DataContext is null.
            BindData();

            ApplicationControllers.ActivateAppClick += ActivateAppClick;

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This is the AppsReloaded handler. An exception from BindData is caught and dropped,
        /// leaving whatever state BindData reached before it threw.
        /// </summary>
        public void RefreshBindings()
        {
            try
            {
                this.BindData();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Binds the data.
        /// </summary>
        private void BindData()
        {

            // A null result is the offline case handled in the else branch below.
            var availableApps = ApplicationControllers.MyApps.GetAvailableShopApps();

            if (availableApps != null)
            {
                // A new CollectionViewSource is built on every bind, so the sort and group
                // descriptions added below go onto a fresh view rather than stacking on an earlier
                // one.
                availabelApps = new CollectionViewSource { Source = availableApps.Apps };
                // Each app's PropertyChanged is handled so that a change in ActivationStatus
                // refreshes the view and re-runs the filter and sort; a rebind keeps one handler.
                availableApps.Apps.ForEach(x => { x.PropertyChanged -= AppStoremainWindow_PropertyChanged; x.PropertyChanged += AppStoremainWindow_PropertyChanged; });//add listeners to collection
                availabelApps.View.Filter = UserFilter;

                // The three sort keys apply in order. For example, two apps in the same ToolGroup
                // with priorities 2 and 1 list the priority-1 app first, and apps with equal
                // priority are ordered by AppName.
                availabelApps.View.SortDescriptions.Add(
                    new SortDescription("ToolGroup", ListSortDirection.Ascending));
                availabelApps.View.SortDescriptions.Add(
                new SortDescription("ToolPriorityInGroup", ListSortDirection.Ascending));

                availabelApps.View.SortDescriptions.Add(
                    new SortDescription("AppName", ListSortDirection.Ascending));
                // These groups are what InstallAllAppsForToolGroup searches by name.
                availabelApps.View.GroupDescriptions.Add(new PropertyGroupDescription("ToolGroup"));

                // The view, not the raw list, becomes the DataContext, so bindings see the
                // filtered, sorted and grouped items. Page_Loaded checks this value for null.
                DataContext = availabelApps.View;

                appStoreScrollViewer.Visibility = Visibility.Visible;
                stackPanelOffline.Visibility = Visibility.Collapsed;
            }
            else
            {
                // In the offline branch DataContext is not set. A page that has not bound online
                // before therefore keeps a null DataContext, and the next load tries again.
                appStoreScrollViewer.Visibility = Visibility.Collapsed;
                stackPanelOffline.Visibility = Visibility.Visible;

                textBlockErrorMessage.Text = ApplicationControllers.ErrorMessageOnConnection;

            }


            // The filter panel is bound whether the store is online or offline; a rebind keeps one
            // filter handler.
            groupBoxFilters.DataContext = ApplicationControllers.MyApps.AppStoreFilter;
            ApplicationControllers.MyApps.AppStoreFilter.PropertyChanged -= FilterPropertyChanged;
            ApplicationControllers.MyApps.AppStoreFilter.PropertyChanged += FilterPropertyChanged;

        }

        /// <summary>
        /// Installs or Updates all apps in a tool group (Architecture/MEP/Structure)
        /// </summary>
        /// <param name="param">"optional" object[] {toolGroup (Architecture/MEP/Structure) and  availabelApps.View (ListCollectionView)}</param>
        public void InstallAllAppsForToolGroup(object param)
        {
            try
            {
                // The parameter must be an object[] of exactly two elements with a non-null first
                // element, for example new object[] { "MEP", view }. Anything else does nothing.
                if ((param is object[]) && ((object[])param).Length > 0 && ((object[])param).Length == 2 &&
                    ((object[])param)[0] != null)
                {
                    string toolGroupString = ((object[])param)[0].ToString();
                    if (!string.IsNullOrWhiteSpace(toolGroupString))
                    {
                        var availableView = ((object[])param)[1] as System.Windows.Data.ListCollectionView;

                        // Group names are compared after ToLower on both sides, so "mep" finds a
                        // group named "MEP".
                        if (
                            availableView != null &&
                            availableView.Groups != null && availableView.Groups.Count > 0 && availableView.Groups.Any(g => g is CollectionViewGroup && (g as CollectionViewGroup).Name != null && (g as CollectionViewGroup).Name.ToString().ToLower() == toolGroupString.ToLower())
                            )
                        {
                            // The same predicate is used again to take the first matching group.
                            var group = availableView.Groups.FirstOrDefault(g => g is CollectionViewGroup && (g as CollectionViewGroup).Name != null && (g as CollectionViewGroup).Name.ToString().ToLower() == toolGroupString.ToLower()) as CollectionViewGroup;

                            if (
                                group != null &&
                                group.Items != null &&
                                group.ItemCount > 0
                                )
                            {
                                // This selects the apps that are neither Installed nor waiting for
                                // a restart. Apps that are marked UpdateAvailable are still included.
                                // The query is deferred, so every Count() call runs the filter
                                // over the group's items again.
                                var apps = group.Items.Where(x => x != null && x is Tallenex.Dock.Api.Model.Apps.AppDescription &&
                                                                           (x as Tallenex.Dock.Api.Model.Apps.AppDescription).AppInstallStatus !=
                                                                           Tallenex.Dock.Api.Model.Apps.AppStoreStatus.Installed &&
                                                                           !ApplicationControllers.IsAppInRestartState((x as Tallenex.Dock.Api.Model.Apps.AppDescription).AppGUID))
                                    .Select(x => x as Tallenex.Dock.Api.Model.Apps.AppDescription);

                                if (apps != null && apps.Count() > 0)
                                {
                                    Utils.ModalContentMessageBoxUtils.ShowProgressWaiting();

                                    // A single app goes through the same AppClicked path as
                                    // clicking it, and two or more go as one list. The progress
                                    // wait is shown before either call, and an exception from
                                    // them replaces it with the error message.
                                    if (apps.Count() == 1)
                                    {
                                        try
                                        {
                                            ApplicationControllers.AppClicked(apps.FirstOrDefault());
                                        }
                                        catch (Exception ex)
                                        {
                                            Utils.ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            ApplicationControllers.InstallAppsClicked(apps.ToList());
                                        }
                                        catch (Exception ex)
                                        {
                                            Utils.ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                                        }
                                    }
                                }
                                else
                                {
                                    // When every app in the group is Installed or waiting for a
                                    // restart, only this message is shown and no progress wait
                                    // appears.
                                    Utils.ModalContentMessageBoxUtils.ShowMessage("No missing tools were found for installation");
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void AppStoremainWindow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An exception while refreshing is caught and dropped, so a failed refresh leaves the
            // view as it was.
            try
            {
                if (e != null)
                {
                    // Only ActivationStatus matters here. Refreshing the view re-runs UserFilter
                    // and the sort, so an app whose activation changes moves or disappears at
                    // once.
                    if (e.PropertyName == "ActivationStatus")
                    {
                        availabelApps.View.Refresh();
                        // The stored binding expression is told to re-read its source only when
                        // one is held.
                        if (bindingPurchuasedExpression != null)
                        {
                            bindingPurchuasedExpression.UpdateTarget();
                        }
                    }
                }
            }
            catch
            {

            }
        }

        private void Apps_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void FilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Null arguments are enough because the text-changed handler ignores them and only
            // refreshes the view. Any property change on the filter model, text or a tag flag,
            // therefore re-runs UserFilter.
            txtFilter_TextChanged_1(null, null);
        }

        /// <summary>
        /// An app passes when its name contains the filter text and it carries at least one tag
        /// whose filter flag is on. An item that is not an AppDescription, or whose check throws,
        /// reaches the final return true and is shown.
        /// </summary>
        public bool UserFilter(object item)
        {
            try
            {
                var app = item as Tallenex.Dock.Api.Model.Apps.AppDescription;

                if (app != null)
                {
                    // The match ignores case, and an empty FilterText gives IndexOf 0, so every
                    // name matches. For example, "wal" matches "Wall Tools".
                    var accepted = app.AppName.IndexOf(ApplicationControllers.MyApps.AppStoreFilter.FilterText, StringComparison.OrdinalIgnoreCase) >= 0;

                    if (accepted)
                    {
                        // Tags are lower-cased before comparing, so "MEP" and "Mep" both count.
                        // Example: an app tagged only "MEP" while Mep is off and the others are on
                        // is rejected. An app with none of the three tags is rejected whenever its
                        // name matches.
                        bool isArchitectural = app.Tags.Any(x => x.ToLower() == "architectural");
                        bool isStructural = app.Tags.Any(x => x.ToLower() == "structural");
                        bool isMep = app.Tags.Any(x => x.ToLower() == "mep");

                        return (isArchitectural && ApplicationControllers.MyApps.AppStoreFilter.Architectural) ||
                           (isStructural && ApplicationControllers.MyApps.AppStoreFilter.Structural) ||
                           (isMep && ApplicationControllers.MyApps.AppStoreFilter.Mep);
                    }
                    else
                        return accepted;

                }
            }
            catch
            {

            }
            return true;
        }

        private void txtFilter_TextChanged_1(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                // availabelApps is null until the first online bind, so filter changes before then
                // are ignored.
                if (availabelApps != null)
                {
                    availabelApps.View.Refresh();
                }
            }
            catch
            {

            }
        }

        private void AppButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The app key is the Tag of the Grid that directly contains the clicked button.
                // The app is then looked up in a freshly fetched list rather than taken from the
                // view.
                var tag = ((Grid)((Button)sender).Parent).Tag.ToString();

                if (!string.IsNullOrWhiteSpace(tag))
                {
                    var availableApps = ApplicationControllers.MyApps.GetAvailableShopApps();
                    if (availableApps != null)
                    {
                        var app = availableApps.FindApp(tag);

                        if (app != null)
                        {
                            ApplicationControllers.AppClicked(app);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true for an app that is in trial or activated, or that is installed. Non-apps
        /// and exceptions give false.
        /// </summary>
        public bool IsActivatedApp(object obj)
        {
            try
            {
                var app = obj as Tallenex.Dock.Api.Model.Apps.AppDescription;
                if (app != null)
                {
                    // Because app is typed as AppDescription, this call resolves to the static
                    // overload below, not back to this method.
                    if (IsActivatedApp(app) || app.IsAppInstalled())
                    {
                        return true;
                    }
                }
            }
            catch
            {

            }
            return false;
        }



        /// <summary>
        /// Applies the same test as the bool overload as a FilterEventArgs callback. Any rejection
        /// path, including a null item or an exception, ends at Accepted = false.
        /// </summary>
        public void IsActivatedApp(object sender, FilterEventArgs e)
        {
            try
            {
                var app = e.Item as Tallenex.Dock.Api.Model.Apps.AppDescription;
                if (app != null)
                {
                    if (IsActivatedApp(app) || app.IsAppInstalled())
                    {
                        e.Accepted = true;
                        return;
                    }
                }
            }
            catch
            {

            }
            e.Accepted = false;
        }

        private static bool IsActivatedApp(Tallenex.Dock.Api.Model.Apps.AppDescription app)
        {
            return app.IsAppTrialOrActivated();
        }

        /// <summary>
        /// Determines whether the specified sender is trial app.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FilterEventArgs" /> instance containing the event data.</param>
        public void IsTrialApp(object sender, FilterEventArgs e)
        {
            // Only IsAppTrial decides acceptance here. Activated-but-not-trial and installed apps
            // are rejected.
            try
            {
                var app = e.Item as Tallenex.Dock.Api.Model.Apps.AppDescription;
                if (app != null)
                {
                    if (app.IsAppTrial())
                    {
                        e.Accepted = true;
                        return;
                    }
                }
            }
            catch
            {

            }
            e.Accepted = false;
        }

        /// <summary>
        /// Accepts only apps that are neither activated nor installed and whose install status
        /// marks them as installable.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FilterEventArgs" /> instance containing the event data.</param>
        public void IsNotActivatedApp(object sender, FilterEventArgs e)
        {
            //the app is not activated
            IsActivatedApp(sender, e);
            if (e != null)
            {
                //the install status should be installable
                bool isInstallable = false;
                var app = e.Item as Tallenex.Dock.Api.Model.Apps.AppDescription;
                if (app != null)
                {
                    if (app.AppInstallStatus == Tallenex.Dock.Api.Model.Apps.AppStoreStatus.Installed || app.AppInstallStatus == Tallenex.Dock.Api.Model.Apps.AppStoreStatus.UpdateAvailable)
                    {
                        isInstallable = true;
                    }
                }

                // The item is accepted only when the activated check above rejected it and its
                // status is Installed or UpdateAvailable.
                e.Accepted = e.Accepted ? false : isInstallable;
            }
        }


        /// <summary>
        /// Expanded
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">EventArgs</param>
        private void ExpanderExpandedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var expander = sender as Expander;

                // The row being resized belongs to the nearest Grid ancestor of the expander.
                // Grid.GetRow returns 0 when no row is set, and the range check skips rows the
                // grid lacks.
                var parent = Views.WPF.VisualTreeUtils.FindAncestor<Grid>(expander);
                int rowIndex = Grid.GetRow(expander);

                if (parent.RowDefinitions.Count > rowIndex && rowIndex >= 0)
                {
                    // An expanded section takes a star share of the remaining height, while a
                    // collapsed one shrinks to its content.
                    parent.RowDefinitions[rowIndex].Height = expander.IsExpanded ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Measures a control's natural height by top-aligning it, forcing a layout pass, reading
        /// ActualHeight and then setting Stretch. It sets Stretch, not whatever alignment the
        /// control had before, and returns -1 if any step throws.
        /// </summary>
        private double GetControlsHeightWithoutStetch(Control control)
        {
            double heightWithoutStetch = -1;
            try
            {
                control.VerticalAlignment = VerticalAlignment.Top;
                control.UpdateLayout();
                heightWithoutStetch = control.ActualHeight;
                control.VerticalAlignment = VerticalAlignment.Stretch;
                control.UpdateLayout();
            }
            catch
            {

            }
            return heightWithoutStetch;
        }

        #endregion

        public void appStoreListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested in the list templates, so only
            // events whose source is a ListView update the description panel.
            if (e.Source is ListView)
            {
                SetAppDescriptionVisibility();
            }
        }

        public void myToolsListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is ListView)
            {
                SetAppDescriptionVisibility();
            }
        }

        private void SetAppDescriptionVisibility()
        {

            // Both selection handlers read AppsPanel.SelectedItem, whichever list raised the
            // event.
            if (AppsPanel.SelectedItem == null)
            {
                this.appDescriptionPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                // A new ActivationModel is created on each non-null selection, so the activation
                // box starts empty for every selected app.
                activateToolTextBox.DataContext = new Dalsara.plus4revitDock16.Models.Activation.ActivationModel();

                activateToolTextBox.Visibility = Visibility.Visible;
                appDescriptionPanel.Visibility = Visibility.Visible;
                appDescriptionPanel.DataContext = AppsPanel.SelectedItem;
            }
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

            var scrollViewer = sender as ScrollViewer;

            // A positive Delta is the wheel rolled away from the user. Each notch moves two lines.
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
                scrollViewer.LineDown();
            }

            // Marking the preview event handled stops the wheel event from reaching the elements
            // inside, so only this two-line scroll happens.
            e.Handled = true;

        }

        public void ActivateAppClick(Tallenex.Dock.Api.Model.Apps.AppDescription app)
        {
            if (app != null)
            {
                // Selects and scrolls to the app, opens the description expander, and outlines the
                // activation box with a one-unit border before moving focus into its inner text
                // box.
                this.AppsPanel.SelectedItem = app;
                this.AppsPanel.ScrollIntoView(this.AppsPanel.SelectedItem);

                this.appDescriptionExpanderHeader.IsExpanded = true;
                activateToolTextBox.Visibility = Visibility.Visible;

                activateToolTextBox.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 255));
                activateToolTextBox.BorderThickness = new System.Windows.Thickness(1);

                // Keyboard.Focus has no effect on an element that is not focusable, so Focusable
                // is set first.
                activateToolTextBox.activationTextBox.Focusable = true;
                // This sets logical focus within the activation control's focus scope, and the
                // next call moves keyboard focus itself.
                FocusManager.SetFocusedElement(activateToolTextBox, activateToolTextBox.activationTextBox);
                Keyboard.Focus(activateToolTextBox.activationTextBox);
            }
        }

        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            this.searchPanel.Visibility = Visibility.Visible;
            this.appDescriptionPanel.Visibility = Visibility.Collapsed;

            Views.Themes.ThemeManager.ApplyCurrentTheme(this);

            // Page_Unloaded removed the handlers and the list; a page shown again takes them back,
            // each handler once.
            ApplicationControllers.AppsReloaded -= RefreshBindings;
            ApplicationControllers.AppsReloaded += RefreshBindings;
            ApplicationControllers.ActivateAppClick -= ActivateAppClick;
            ApplicationControllers.ActivateAppClick += ActivateAppClick;
            // DataContext is null after Page_Unloaded or when the last bind went offline. In both
            // cases loading binds again.
            if (this.DataContext == null)
            {
                RefreshBindings();
            }

            // The event is raised only after the handlers are attached and any rebind has run.
            ApplicationControllers.RaiseStoreTabLoaded();

        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.AppsReloaded -= RefreshBindings;

            ApplicationControllers.ActivateAppClick -= ActivateAppClick;

            // BindData attaches this handler again on the next bind, keeping a single
            // subscription.
            ApplicationControllers.MyApps.AppStoreFilter.PropertyChanged -= FilterPropertyChanged;

            // Clearing this is what makes the next Page_Loaded call RefreshBindings.
            this.DataContext = null;


            System.GC.SuppressFinalize(this);
            System.GC.Collect();
        }

        #region Private Fields

        private ICommand _installAll;
        /// <summary>
        /// This is null until the first online bind and is replaced by each later one. The filter
        /// and property-change handlers read its View.
        /// </summary>
        private CollectionViewSource availabelApps;

        private Views.WPF.Extensions.AutoRefreshableCollectionViewSource purchuasedApps;

        private System.Windows.Data.BindingExpressionBase bindingPurchuasedExpression;

        #endregion
    }
}
