using System;
using System.Linq;
using System.Windows;
using Ac.Mui;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.Activation;
using Dalsara.plus4revitDock16.Views.Activation;
using Sp.Agent;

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
            buttonShowActivatedToolList.Content = Localization.GetString("buttonShowActivatedToolList", "Show activated tools");
        }

        /// <summary>
        /// The licences stored on this computer, in the list dialog that can export them to PDF.
        /// </summary>
        private void ButtonShowActivatedToolList_Click(object sender, RoutedEventArgs e)
        {
            new LicenseListPage
            {
                Owner = this,
                Title = Localization.GetString("labelLocalLicenseList", "Local licence list"),
                DataContext = LicenseRepository.RetrieveLicensesAll(SpAgent.Product).ToList()
            }.ShowDialog();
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
