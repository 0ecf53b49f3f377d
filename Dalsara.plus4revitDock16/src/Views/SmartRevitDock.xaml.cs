/*
 * A WPF page that Revit hosts as a dockable pane. In construction it makes itself its own binding
 * source and hands its frame to ApplicationControllers.MainFrame and its modal presenters to
 * ModalContentMessageBoxUtils, so other code can navigate and show messages inside the dock. Each
 * navigation button handler sets its own checked flag, clears the other five and loads a XAML page
 * into the frame. The static UseNavigate chooses whether that load goes through NavigationService
 * or by setting Source. When the mouse enters, it captures the current Revit selection once per
 * entry.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.ComponentModel;
using static Dalsara.plus4revitDock16.Models.ClientInfo;
using System.Windows.Media;
#endregion // Namespaces

namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>Dockable Revit page hosting the apps navigation frame, the navigation buttons and the modal message presenter</summary> 
    public partial class SmartRevitDock : System.Windows.Controls.Page, IDockablePaneProvider, INotifyPropertyChanged
    {

        /// <summary>
        /// Set by SetInitialDockingParameters; Guid.Empty until then.
        /// </summary>
        System.Guid m_targetGuid = Guid.Empty;

        #region Bindings here
        /// <summary>
        /// Every setter raises PropertyChanged even when the value is unchanged, so bound toggle
        /// buttons always refresh.
        /// </summary>
        public bool btnAppsIsChecked
        {
            get { return _btnAppsIsChecked; }
            set
            {
                _btnAppsIsChecked = value;
                OnPropertyChanged("btnAppsIsChecked");
            }
        }

        public bool btnMyAppsIsChecked
        {
            get { return _btnMyAppsIsChecked; }
            set
            {
                _btnMyAppsIsChecked = value;
                OnPropertyChanged("btnMyAppsIsChecked");
            }
        }

        public bool btnContentIsChecked
        {
            get { return _btnContentIsChecked; }
            set
            {
                _btnContentIsChecked = value;
                OnPropertyChanged("btnContentIsChecked");
            }
        }

        public bool btnStoreIsChecked
        {
            get { return _btnStoreIsChecked; }
            set
            {
                _btnStoreIsChecked = value;
                OnPropertyChanged("btnStoreIsChecked");
            }
        }

        public bool btnNewsIsChecked
        {
            get { return _btnNewsIsChecked; }
            set
            {
                _btnNewsIsChecked = value;
                OnPropertyChanged("btnNewsIsChecked");
            }
        }

        public bool btnHelpIsChecked
        {
            get { return _btnHelpIsChecked; }
            set
            {
                _btnHelpIsChecked = value;
                OnPropertyChanged("btnHelpIsChecked");
            }
        }

        /// <summary>
        /// Returns false under either of the two named themes whatever was stored, so setting true
        /// there has no visible effect. The setter still notifies, and the getter then checks the
        /// current theme again.
        /// </summary>
        public bool BtnContentVisible
        {
            get
            {
                if (Views.Themes.ThemeManager.SelectedTheme.Name == "AGA theme" || Views.Themes.ThemeManager.SelectedTheme.Name == "DALSARA theme")
                {
                    return false;
                }
                else
                {
                    return _btnContentVisible;
                }
            }
            set
            {
                _btnContentVisible = value;
                OnPropertyChanged("BtnContentVisible");
            }
        }

        /// <summary>
        /// Reads and writes SettingsModel.User.StoreTabVisible; assigning raises the notification,
        /// which makes the binding re-read that setting.
        /// </summary>
        public bool BtnStoreVisible
        {
            get { return Models.SettingsModel.User.StoreTabVisible; }
            set
            {
                Models.SettingsModel.User.StoreTabVisible = value;
                OnPropertyChanged("BtnStoreVisible");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed between the null check
        /// and the call cannot cause a NullReferenceException.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion // Bindings Here

        #region Data for Dockable
        // try to keep this initialization handy for header changes
        DockPosition m_position = DockPosition.Bottom;
        /// <summary>
        /// Margins are 1 on each side until SetInitialDockingParameters replaces them with the
        /// caller's values.
        /// </summary>
        int m_left = 1;
        int m_right = 1;
        int m_top = 1;
        int m_bottom = 1;
        /// <summary>
        /// Only Apps starts checked; each click handler then keeps exactly one of the six flags
        /// true.
        /// </summary>
        bool _btnAppsIsChecked = true;
        bool _btnMyAppsIsChecked;
        bool _btnContentIsChecked;
        bool _btnStoreIsChecked;
        bool _btnNewsIsChecked;
        bool _btnHelpIsChecked;
        /// <summary>
        /// Visible by default, though BtnContentVisible can still report false depending on the
        /// theme.
        /// </summary>
        bool _btnContentVisible = true;
        #endregion // Data

        #region Bindable Properties General App.cs Apps Panel Revit Dock Shell
        /// <summary>
        /// Device-pixel scale read in Page_Loaded; 1 until then. At 150% display scaling M11 is
        /// 1.5. The presenter's size is not divided by it: WPF sizes are device-independent.
        /// </summary>
        double dx = 1;
        /// <summary>
        /// Vertical counterpart of dx, taken from M22 of the same matrix.
        /// </summary>
        double dy = 1;

        /// <summary>
        /// When false, mouse entry leaves _selectedIds as it was last captured.
        /// </summary>
        public bool AllowSelectionRetrieve = true; // can disable when not needed

        /// <summary>
        /// InitializeComponent must run first because it creates AppsWindowFrame and both
        /// presenters; handing them out earlier would pass nulls. These are static hand-offs, so
        /// the most recently constructed dock owns them.
        /// </summary>
        public SmartRevitDock()
        {
            InitializeComponent();
            this.DataContext = this;
            ApplicationControllers.MainFrame = AppsWindowFrame;
            Utils.ModalContentMessageBoxUtils.modalPresenter = modalPresenter;
            Utils.ModalContentMessageBoxUtils.modalContentPresenter = modalContentPresenter;
        }

        #endregion

        #region Required for Dockable - SetupDockablePane
        /// <summary>
        /// Revit calls this when registering the pane: the page docks on the right, tabbed behind
        /// the Properties palette, with a requested width of 900 device-independent units.
        /// </summary>
        void IDockablePaneProvider.SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Right;
            data.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette;

            data.FrameworkElement.Width = 900;
        }

        /// <summary>
        /// Only stores the values; it does not change a pane that has already been set up.
        /// </summary>
        internal void SetInitialDockingParameters(int left, int right, int top,
          int bottom, DockPosition position, Guid targetGuid)
        {
            m_position = position;
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;
            m_targetGuid = targetGuid;
        }
        #endregion // SetupDockablePane

        #region Page Events
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width and Height are device-independent, as the presenter's are.
            modalPresenter.Width = this.Width;
            modalPresenter.Height = this.Height;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The page is in a visual tree by Loaded, so it has a PresentationSource. At 100%
            // scaling both factors are 1.
            Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            dx = m.M11;
            dy = m.M22;

            // Sizes the presenter once on load; SizeChanged handles later changes.
            modalPresenter.Width = this.Width;
            modalPresenter.Height = this.Height;

            // The prompt adorners are drawn on the adorner layer above the button grid, once: a
            // pane shown again loads the page again.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(gridButtonsContainer);
            // GetAdorners returns null when the element has none, so the pair is added only on the
            // first load. Checking btnMyTools alone relies on both adorners being added together.
            if (layer.GetAdorners(btnMyTools) == null)
            {
                layer.Add(new Views.Update.PromptAdorner(btnMyTools));
                layer.Add(new Views.Update.PromptAdorner(btnNews));
            }
        }
        #endregion // Page Events

        #region Events
        private void btnApps_Click(object sender, RoutedEventArgs e)
        {
            btnAppsIsChecked = true;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = false;
            // Both branches load a relative XAML page into the frame; UseNavigate, false by
            // default, picks which one runs.
            if (UseNavigate)
            {
                AppsWindowFrame.NavigationService.Navigate(new Uri("AppsMainWindow.xaml", UriKind.Relative));
            }
            else
            {
                AppsWindowFrame.Source = new Uri("AppsMainWindow.xaml", UriKind.Relative);
            }

        }
        /// <summary>
        /// Applies the language setting before switching, then selects My Apps and loads
        /// MyAppsWindow.xaml.
        /// </summary>
        private void btnMyApps_Click(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = true;
            btnContentIsChecked = false;
            if (UseNavigate)
            {

                AppsWindowFrame.NavigationService.Navigate(new Uri("MyAppsWindow.xaml", UriKind.Relative));
            }
            else
            {
                AppsWindowFrame.Source = new Uri("MyAppsWindow.xaml", UriKind.Relative);
            }
        }
        /// <summary>
        /// Shares the My Apps highlight and page, so this button and My Apps lead to the same view.
        /// </summary>
        private void btnMyTools_Click(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            btnMyAppsIsChecked = true;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnContentIsChecked = false;
            if (UseNavigate)
            {
                AppsWindowFrame.Navigate(new Uri("MyAppsWindow.xaml", UriKind.Relative));
                AppsWindowFrame.NavigationService.Navigate(new Uri("MyAppsWindow.xaml", UriKind.Relative));
            }
            else
            {
                AppsWindowFrame.Source = new Uri("MyAppsWindow.xaml", UriKind.Relative);
            }

        }
        /// <summary>
        /// Selects Store and loads AppStoremainWindow.xaml.
        /// </summary>
        private void btnStore_Click(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            btnStoreIsChecked = true;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = false;
            if (UseNavigate)
            {
                AppsWindowFrame.Navigate(new Uri("AppStoremainWindow.xaml", UriKind.Relative));
                AppsWindowFrame.NavigationService.Navigate(new Uri("AppStoremainWindow.xaml", UriKind.Relative));
            }
            else
            {
                AppsWindowFrame.Source = new Uri("AppStoremainWindow.xaml", UriKind.Relative);
            }
        }
        private void btnNews_Click(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            btnStoreIsChecked = false;
            btnNewsIsChecked = true;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = false;
            if (UseNavigate)
            {
                AppsWindowFrame.NavigationService.Navigate(new Uri("NewsWindow.xaml", UriKind.Relative));
            }
            else
            {
                AppsWindowFrame.Source = new Uri("NewsWindow.xaml", UriKind.Relative);
            }
        }
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = true;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = false;
            if (UseNavigate)
            {
                AppsWindowFrame.NavigationService.Navigate(new Uri("HelpWindow.xaml", UriKind.Relative));
            }
            else
            {
                AppsWindowFrame.Source = new Uri("HelpWindow.xaml", UriKind.Relative);
            }
        }

        /// <summary>
        /// Hands the trial request to ActivationModel; no result is checked here.
        /// </summary>
        private void ButtonGetTrialCodeClick(object sender, RoutedEventArgs e)
        {
            //Trial Mode
            Models.Activation.ActivationModel.SendTrialRequest();
        }

        /// <summary>
        /// Turns error suppression off, then raises PropertyChanged with an empty name, which means
        /// all properties, so every bound client field revalidates and shows its errors. Only when
        /// no errors remain does it close the modal and activate; otherwise the modal stays open.
        /// </summary>
        private void buttonSendClientInfo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ClientInfoSingleton.SupressErrors = false;
            ClientInfoSingleton.OnPropertyChanged(string.Empty);
            if (!ClientInfoSingleton.HasErrors())
            {
                Utils.ModalContentMessageBoxUtils.CloseWindow();
                Views.Activation.ActivationTextBox.ActivateApplication();
            }
        }

        private void ButtonCloseTrialmessageClick(object sender, RoutedEventArgs e)
        {
            Utils.ModalContentMessageBoxUtils.CloseWindow();

        }

        /// <summary>
        /// Selects Content and loads ContentWindow.xaml; like btnApps_Click, it does not call
        /// SetAcMuiLanguage.
        /// </summary>
        private void btnContent_Click_1(object sender, RoutedEventArgs e)
        {
            btnAppsIsChecked = false;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = true;
            if (UseNavigate)
            {
                AppsWindowFrame.NavigationService.Navigate(new Uri("ContentWindow.xaml", UriKind.Relative));
            }
            else
            {
                AppsWindowFrame.Source = new Uri("ContentWindow.xaml", UriKind.Relative);
            }
        }
        #endregion

        #region Page events for frame selection
        /// <summary>
        /// Static, so every dock instance shares it.
        /// </summary>
        public static bool UseNavigate = false;

        /// <summary>
        /// Set on entry and cleared by Page_MouseLeave, so the selection is read once per entry
        /// rather than on every mouse event.
        /// </summary>
        private bool _entered;

        /// <summary>
        /// Null until the first successful read.
        /// </summary>
        public System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> _selectedIds;
        /// <summary>
        /// Any exception, such as one caused by a null ActiveUIDocument, is caught and leaves
        /// _selectedIds unchanged. _entered then stays false, so the next entry tries again.
        /// </summary>
        private void Page_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                if (!_entered)
                {
                    if (AllowSelectionRetrieve)
                    {
                        _selectedIds =
                    Models.UIApplicationModel.UIApplication.ActiveUIDocument.Selection.GetElementIds();
                    }
                    _entered = true;
                }
            }
            catch { }
        }

        private void Page_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _entered = false;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }
        #endregion
    }
}
