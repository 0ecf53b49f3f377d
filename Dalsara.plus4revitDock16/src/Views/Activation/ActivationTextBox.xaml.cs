/*
 * Takes an activation key typed or pasted into a text box, replaces dash look-alike characters
 * with an ASCII hyphen, and acts only once SpAgent judges the key well-formed. Both the
 * text-change and Return handlers run CheckEnteredKeyAndActivate, which stores the key in the
 * ActivationModel taken from DataContext and keeps that model in a static property for the static
 * activation methods. When ClientInfoSingleton reports errors, a manual activation form is shown
 * instead; otherwise client info is persisted and the model's ActivationCommand runs if it can
 * execute.
 */
using Dalsara.plus4revitDock16.Models.Activation;
using static Dalsara.plus4revitDock16.Models.ClientInfo;
using Dalsara.plus4revitDock16.Utils;

using Sp.Agent;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalsara.plus4revitDock16.Views.Activation
{
    /// <summary>
    /// Interaction logic for ActivationTextBox.xaml
    /// </summary>
    public partial class ActivationTextBox : UserControl
    {
        /// <summary>
        /// Shared by all instances of the control and null until a well-formed key has been
        /// entered; while it is null, both static activation methods do nothing.
        /// </summary>
        static ActivationModel _activationModel { get; set; }

        public ActivationTextBox()
        {
            // The model created here is read back from DataContext when a key is accepted, so
            // anything that replaces DataContext changes which model receives the key.
            DataContext = new ActivationModel();
            InitializeComponent();
        }

        /// <summary>
        /// Fires on every edit, so activation starts as soon as the text becomes a well-formed key;
        /// exceptions are swallowed so typing never shows an error.
        /// </summary>
        private void activationTextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            try
            {
                CheckEnteredKeyAndActivate();
            }
            catch
            {
            }
        }

        private void CheckEnteredKeyAndActivate()
        {
            string _keyText = this.activationTextBox.Text;

            try
            {
                // In case of using MS-Word auto-correct with a E-Mail client, the "minus" from pasted activation key could by automatically displaced by an orher "minus" symbol
                _keyText = _keyText.Replace("—", "-");
                _keyText = _keyText.Replace("–", "-");
                _keyText = _keyText.Replace("‐", "-");
                _keyText = _keyText.Replace("¯", "-");
            }
            catch { }

            // Incomplete or malformed text stops here without any message, so partial input is
            // simply ignored.
            if (SpAgent.Product.Activation.IsWellFormedKey(_keyText))
            {
                // If DataContext is not an ActivationModel, the cast gives null and nothing is
                // activated.
                _activationModel = this.DataContext as ActivationModel;

                if (_activationModel != null)
                {
                    _activationModel.ActivationKey = _keyText;
                    ActivateToolAndSendInformation();
                }
            }
        }

        static void ActivateToolAndSendInformation()
        {
            try
            {
                if (_activationModel != null)
                {
                    if (!ClientInfoSingleton.HasErrors())
                    {
                        ActivateApplication();
                    }
                    else
                    {
                        ModalContentMessageBoxUtils.ShowManualActivationFormTemplate();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(ex.Message);
            }
        }

        internal static void ActivateApplication()
        {
            try
            {
                if (_activationModel != null)
                {
                    // Persist is skipped when client info has errors, but the command below still
                    // runs in that case.
                    if (!ClientInfoSingleton.HasErrors())
                    {
                        ClientInfoSingleton.Persist();
                    }
                    if (_activationModel.ActivationCommand.CanExecute(null))
                    {
                        _activationModel.ActivationCommand.Execute(null);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Return repeats the same check as a text change, so a key already in the box can be
        /// submitted again.
        /// </summary>
        private void activationTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    CheckEnteredKeyAndActivate();
                }
            }
            catch
            {
            }
        }
    }
}
