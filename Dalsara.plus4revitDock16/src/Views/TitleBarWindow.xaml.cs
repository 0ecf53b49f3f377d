/*
 * Code-behind for the dock's title bar page. The constructor takes the logo image, tooltip and
 * height from ThemeManager. Clicking the logo opens the tooltip text as a link, so the
 * LogoResourceToolTip theme value serves both as hover text and as the target. The title and
 * update texts show AliceBlue and an underline on hover and go back to white on leave. Clicking
 * the title opens OptionsForm and, on OK, pushes StoreTabVisible to the dock; clicking the update
 * text opens UpdateDialog modally.
 */
using Dalsara.plus4revitDock16.Utils;
using Dalsara.plus4revitDock16.Views.Themes;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dalsara.plus4revitDock16.Views
{
  public partial class TitleBarWindow: Page
  {
    public TitleBarWindow()
    {
      this.InitializeComponent();
      this.SetVendorInfo();
    }

    public void SetVendorInfo()
    {
      // The theme value is parsed as a relative URI, so an absolute path or URL there makes this
      // constructor throw.
      this.logoImage.Source = new BitmapImage(
          new Uri(ThemeManager.GetValue("LogoResourceName"),
          UriKind.Relative));
      this.logoImage.ToolTip = ThemeManager.GetValue("LogoResourceToolTip");
      // The height comes from the theme as an integer in device-independent units.
      this.logoImage.Height = ThemeManager.GetValueInt("LogoResourceHeight");
    }

    private void TitleText_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
      this.TitleText.Foreground = new SolidColorBrush(System.Windows.Media.Colors.AliceBlue);
      this.TitleText.TextDecorations = System.Windows.TextDecorations.Underline;
    }

    private void TitleText_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      this.TitleText.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
      this.TitleText.TextDecorations = null;
    }

    private void Image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // The link opened is the tooltip text that SetVendorInfo set from the theme.
      HttpLinkLauncher.OpenLink(this.logoImage.ToolTip.ToString());
    }

    private void TitleText_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      OptionsForm form = new OptionsForm();
      bool? result = form.ShowDialog();
      // ShowDialog returns a nullable bool; only an explicit true (OK) applies the settings, while
      // false or null leaves the dock unchanged.
      if (result != null && (bool)result)
      {
        FindSmartRevitDockUiElementAndSetUserSettings();
      }
    }

    /// <summary>
    /// Climbs exactly four parents from this page, then checks that ancestor's direct children for
    /// a Grid whose DataContext is a SmartRevitDock, and copies StoreTabVisible to every match. It
    /// depends on the page sitting at that depth; if the tree is shallower or nothing matches,
    /// nothing changes, and exceptions are swallowed.
    /// </summary>
    private void FindSmartRevitDockUiElementAndSetUserSettings()
    {
      try
      {
        var ancestor = VisualTreeHelper.GetParent(this);
        if (ancestor != null)
        {
          ancestor = VisualTreeHelper.GetParent(ancestor);
          if (ancestor != null)
          {
            ancestor = VisualTreeHelper.GetParent(ancestor);
            if (ancestor != null)
            {
              ancestor = VisualTreeHelper.GetParent(ancestor);
              if (ancestor != null)
              {
                int childrenCount = VisualTreeHelper.GetChildrenCount(ancestor);
                for (int i = 0; i < childrenCount; i++)
                {
                  var child = VisualTreeHelper.GetChild(ancestor, i);
                  if (child is Grid)
                  {
                    var fe = child as System.Windows.FrameworkElement;
                    if (fe != null)
                    {
                      var dock = fe.DataContext as SmartRevitDock;
                      if (dock != null)
                      {
                        dock.BtnStoreVisible = Models.SettingsModel.User.StoreTabVisible;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch { }
    }

    private void UpdateTextBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
      this.UpdateTextBlock.Foreground = new SolidColorBrush(System.Windows.Media.Colors.AliceBlue);
      this.UpdateTextBlock.TextDecorations = System.Windows.TextDecorations.Underline;
    }

    private void UpdateTextBlock_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      this.UpdateTextBlock.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
      this.UpdateTextBlock.TextDecorations = null;
    }

    private void UpdateTextBlock_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // ShowDialog blocks until the update dialog closes.
      UpdateDialog dialog = new UpdateDialog();

      dialog.ShowDialog();
    }

    private void Page_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
    }
  }
}
