using System.Windows;
using Ac.Mui;
using Dalsara.plus4revitDock16.Models.Update;

namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>
    /// Shows the dock's version against the store's and downloads and starts the dock installer.
    /// </summary>
    public partial class UpdateDialog : Window
    {
        public UpdateDialog()
        {
            InitializeComponent();
            DataContext = new UpdateDockModel();
        }

        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            buttonUpdate.IsEnabled = false;
            textBlockStatus.Text = Localization.GetString("messageDownloadingUpdate", "Downloading the update...");
            ApplicationControllers.DockUpdateChecker.DownloadAndInstallDockUpdate(
                progress => progressBarDownload.Value = progress,
                () => textBlockStatus.Text = Localization.GetString("messageInstallingUpdate", "Installing the update..."),
                exitCode => textBlockStatus.Text = exitCode == 0
                    ? Localization.GetString("messageRestartRevitToCompleUpdate", "Restart Revit to complete the update.")
                    : string.Format(Localization.GetString("messageUpdateFailedCode", "The update failed with code {0}."), exitCode));
        }
    }
}
