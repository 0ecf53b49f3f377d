/*
 * Acts as the view model for a modal dialog: message text, window type, a yes/no result and
 * install progress. Commands are created lazily as RelayCommands. The yes/no and send-info
 * handlers parse the button parameter as a bool, close the window through
 * ModalContentMessageBoxUtils and then raise Closed. Only InstalProgress raises PropertyChanged,
 * so a view bound to the other properties is not told when they change.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Dalsara.plus4revitDock16.Utils;
using Dalsara.plus4revitDock16.Views.WPF;

namespace Dalsara.plus4revitDock16.Models
{
    public class ModalContentModel : INotifyPropertyChanged
    {
        private ModalContentWindowType code = ModalContentWindowType.Message;

        private string message = "";
        private bool yesNoResult;
        private int instalProgress;

        /// <summary>
        /// Backing delegate for the public Closed event, which the handlers invoke directly.
        /// </summary>
        private event Action close;

        public ModalContentModel()
        {
        }

        public int InstalProgress
        {
            get => instalProgress;
            set
            {
                instalProgress = value;
                OnPropertyChanged(nameof(InstalProgress));
            }
        }

        public bool YesNoResult
        {
            get => yesNoResult;
            set => yesNoResult = value;
        }

        public ModalContentWindowType Code
        {
            get => code;
            set => code = value;
        }

        public string Message
        {
            get => message;
            set => message = value;
        }

        public event Action Closed
        {
            add => close += value;
            remove => close -= value;
        }

        private ICommand yesNoCommand;

        public ICommand YesNoCommand
        {
            get
            {
                return yesNoCommand ?? (yesNoCommand = new RelayCommand(param => YesNoClicked(param)));
            }
            set => yesNoCommand = value;
        }

        private ICommand sendInfoCommand;

        public ICommand SendInfoCommand
        {
            get
            {
                return sendInfoCommand ?? (sendInfoCommand = new RelayCommand(param => SendInfoClicked(param)));
            }
            set => sendInfoCommand = value;
        }

        private ICommand closeWindowCommand;

        public ICommand CloseWindowCommand
        {
            get
            {
                return closeWindowCommand ?? (closeWindowCommand = new RelayCommand(param => CloseWindow()));
            }
            set => closeWindowCommand = value;
        }

        private void YesNoClicked(object param)
        {

            // The parameter's text must parse as a bool, such as "True" or "false"; otherwise
            // bool.Parse throws before the window is closed. Closed must have a subscriber,
            // because close() is called without a null check.
            YesNoResult = bool.Parse(param.ToString());
            CloseWindow();
            close();
        }

        private void SendInfoClicked(object param)
        {
            // Error display is turned on, and an empty property name tells bindings that every
            // property changed, so validation messages appear. If errors remain, the dialog stays
            // open.
            ClientInfo.ClientInfoSingleton.SupressErrors = false;
            ClientInfo.ClientInfoSingleton.OnPropertyChanged(string.Empty);
            if (!ClientInfo.ClientInfoSingleton.HasErrors())
            {
                ClientInfo.ClientInfoSingleton.Persist();
                var licenseItemModel = new Dalsara.plus4revitDock16.Models.Activation.LicenseItemModel();
                // The client info is sent as a free, non-trial, non-network licence with no expiry
                // date.
                licenseItemModel.ValidUntil = DateTime.MaxValue;
                licenseItemModel.IsTrial = false;
                licenseItemModel.IsSubscription = false;
                licenseItemModel.IsNetworkLicence = false;
                licenseItemModel.LicenseType = "Free";
                Dalsara.plus4revitDock16.Models.Activation.ActivationModel.SendClientInfo(new System.Collections.Generic.List<string>() { "Free Tool" }, "Free", licenseItemModel);

                // The result is set and the window closed only after the client info has been
                // persisted and sent.
                YesNoResult = bool.Parse(param.ToString());
                CloseWindow();
                close();
            }
        }

        /*
        * close ModalContentWindow
        */
        private void CloseWindow()
        {
            ModalContentMessageBoxUtils.CloseWindow();
        }

        #region PropertyChange

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName = null)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
