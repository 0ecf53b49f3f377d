using System;
using System.Windows;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Models;

namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>
    /// Dock options dialog: OK stores the choices in SettingsModel.User and the registry and returns true.
    /// </summary>
    public partial class OptionsForm : Window
    {
        public OptionsForm()
        {
            InitializeComponent();
            checkBoxRunDockOnStartup.IsChecked = SettingsModel.User.RunDockOnRevitStartup;
            checkBoxStoreVisible.IsChecked = SettingsModel.User.StoreTabVisible;
            checkBoxUseNLM.IsChecked = SettingsModel.User.UseNetworkLicences;
            checkBoxInstallInProgramData.IsChecked = SettingsModel.User.InstallAppsInProgramData;
            comboBoxUpdateAction.ItemsSource = Enum.GetValues(typeof(UpdateAction));
            comboBoxUpdateAction.SelectedItem = SettingsModel.User.UpdateActionSetting;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            SettingsModel.User.RunDockOnRevitStartup = checkBoxRunDockOnStartup.IsChecked == true;
            SettingsModel.User.StoreTabVisible = checkBoxStoreVisible.IsChecked == true;
            SettingsModel.User.UseNetworkLicences = checkBoxUseNLM.IsChecked == true;
            SettingsModel.User.InstallAppsInProgramData = checkBoxInstallInProgramData.IsChecked == true;
            SettingsModel.User.UpdateActionSetting = (UpdateAction)comboBoxUpdateAction.SelectedItem;

            OptionsController.WriteOptionsToRegister();
            DialogResult = true;
        }
    }
}
