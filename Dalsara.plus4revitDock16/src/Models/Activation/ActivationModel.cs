/*
 * Backs the activation dialog. ViewModelBase supplies property-change notification and a close
 * command. ActivationModel holds the typed key, validates it for WPF through IDataErrorInfo, and
 * enables ActivationCommand only for a well-formed key of the required length while no activation
 * is running. Running that command sends the key to the SpAgent online activation and records the
 * outcome on the UI thread. It then raises the static ActivationCompleated event and, on success,
 * offers to install the licensed apps and reports the activation. Trial requests and activation
 * reports both go through SenClientInfoAndGetResponse, which posts a TrialRequest as URL-encoded
 * JSON from a background task.
 */
using Ac.Mui;
using Dalsara.plus4revitDock16.Utils;
using Dalsara.plus4revitDock16.Views.Themes;
using Sp.Agent;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Dalsara.plus4revitDock16.Models.Activation
{
	/// <summary>
	/// Base for the activation view models: raises PropertyChanged on request and exposes
	/// CloseCommand, which closes whatever DisplayState is assigned.
	/// </summary>
	public class ViewModelBase : INotifyPropertyChanged
	{
		/// <summary>
		/// Must be assigned before CloseCommand runs, because the command calls Exit on it with no
		/// null check and an unset value throws.
		/// </summary>
		public IDisplayState DisplayState { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		public RelayCommandActivaion CloseCommand { get; set; }

		public ViewModelBase()
		{
			CloseCommand = new RelayCommandActivaion(
				() =>
				{
					DisplayState.Exit();
				});
		}
		/// <summary>
		/// Stores the value and raises PropertyChanged only when it differs by Equals, then returns
		/// whether a change happened. Callers must pass the property name, since nothing fills it
		/// in.
		/// </summary>
		protected bool SetProperty<T>(ref T storage, T value, string propertyName = null)
		{
			if (Equals(storage, value))
			{
				return false;
			}

			storage = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		/// <summary>
		/// A null name tells WPF bindings that every property changed.
		/// </summary>
		protected void OnPropertyChanged(string propertyName = null)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	public class ActivationModel : ViewModelBase, IDataErrorInfo
	{
		private string _activationKey;
		
		/// <summary>
		/// Static, so every ActivationModel shares it. It is raised from a thread-pool continuation
		/// with the UI TaskScheduler as argument, so handlers can schedule UI work on that
		/// scheduler.
		/// </summary>
		public static event Action<TaskScheduler> ActivationCompleated;

		public RelayCommandActivaion ActivationCommand { get; set; }

		private bool _activationInProgress;

		public RelayCommandActivaion CancelCommand { get; set; }

		private string _lastActivationResultMessage;
		private bool _lastActivationSucceedeed;

		/// <summary>
		/// Drops every handler subscribed so far and keeps only the given one, so a second call
		/// replaces the first handler instead of adding to it.
		/// </summary>
		public static void RegisterActivationCompleatedEventHandler(Action<TaskScheduler> handler)
		{
			ActivationCompleated = null;
			ActivationCompleated += handler;
		}

		/// <summary>
		/// Each set, even to the same value, re-queries ActivationCommand's CanExecute, because
		/// CanActivate reads this flag.
		/// </summary>
		public bool IsActivationInProgress
		{
			get
			{
				return _activationInProgress;
			}
			set
			{
				_activationInProgress = value;
                ActivationCommand.RaiseCanExecuteChanged();
				OnPropertyChanged("IsActivationInProgress");
			}
		}

		public string LastActivationResultMessage
		{
			get
			{
				return _lastActivationResultMessage;
			}
			set
			{
				_lastActivationResultMessage = value;
				OnPropertyChanged("LastActivationResultMessage");
			}
		}

		public bool LastActivationSucceeded
		{
			get
			{
				return _lastActivationSucceedeed;
			}
			set
			{
				_lastActivationSucceedeed = value;
				OnPropertyChanged("LastActivationSucceeded");
			}
		}

		/// <summary>
		/// The setter maps four listed characters to a plain hyphen before storing, so validation
		/// sees the normalised key. A null value makes Replace throw; the exception is caught and
		/// the key stays null. Every set re-evaluates ActivationCommand.
		/// </summary>
		public string ActivationKey
		{
			get
			{
				return _activationKey;
			}
			set
			{
				_activationKey = value;
				try
				{
					_activationKey = _activationKey.Replace("—", "-");
                    _activationKey = _activationKey.Replace("–", "-");
                    _activationKey = _activationKey.Replace("‐", "-");
                    _activationKey = _activationKey.Replace("¯", "-");
                }
				catch { }
				ActivationCommand.RaiseCanExecuteChanged();
				OnPropertyChanged("ActivationKey");
			}
		}

        /// <summary>
        /// Gets error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>
        /// An error message indicating what is wrong with this object. The default is an empty string ("").
        ///                 </returns>
		public string Error
		{
			// No object-level error is reported; validation happens per property in the indexer.
			get { return null; }
		}
		
		/// <summary>
		/// Gets the error message for the property with the given name.
		/// </summary>
		/// <returns>
		/// The error message for the property. The default is an empty string ("").
		/// </returns>
		/// <param name="columnName">The name of the property whose error message to get. </param>
		public string this[string columnName]
		{
			// Only ActivationKey is validated, and an empty key gives no message, so an untouched
			// box shows no error. Length is checked before format, so a 28-character key reports
			// the length rule even if it is also malformed.
			get 
			{
				string result = null;
				if (columnName == "ActivationKey")
				{
					if (string.IsNullOrEmpty(ActivationKey))
					{
						result = null;
					}
					else if (ActivationKey.Length != ActivationKeyRequiredLength)
					{
						result = string.Format(Localization.GetString("messageActivationKeyLengthRequirement", "Activation key should be exactly {0} characters long"), ActivationKeyRequiredLength);
					}
					else if (!IsActivationKeyWellFormed())
					{
						result = Localization.GetString("messageActivationKeyWrongFormat", "Activation key is not in the correct format");
					}
				}
				return result;
			}
		}
		
		/// <summary>
		/// Used both by the indexer's message and by CanActivate, so the two always agree on 29.
		/// </summary>
		public int ActivationKeyRequiredLength
		{
			get
			{
				return 29;
			}
		}

		/// <summary>
		/// ViewModelBase's constructor has already built CloseCommand. ActivationCommand must exist
		/// before any property setter runs, since the ActivationKey and IsActivationInProgress
		/// setters call it.
		/// </summary>
		public ActivationModel()
		{
			ActivationCommand = new RelayCommandActivaion(ActivateOnline, CanActivate);
		}

        /// <summary>
        /// Validates the stored client details, shows a progress indicator and posts a trial
        /// request on a background task. A UI-thread continuation then shows the trial form with a
        /// message describing the outcome. Exceptions thrown while starting are swallowed.
        /// </summary>
        public static void SendTrialRequest()
        {
            try
            {
                // Error suppression is turned off and a change notification raised before
                // HasErrors is queried. If errors remain, nothing is sent and no progress
                // indicator appears.
                ClientInfo.ClientInfoSingleton.SupressErrors = false;
                ClientInfo.ClientInfoSingleton.OnPropertyChanged(string.Empty);
                if (!ClientInfo.ClientInfoSingleton.HasErrors())
                {
                    ClientInfo.ClientInfoSingleton.Persist();
                    ModalContentMessageBoxUtils.ShowProgressWaiting();
                    // Starts as the failure text and is replaced only on a recognised success or a
                    // server error message. The continuation shows whatever it holds, including
                    // when no response came back.
                    string messageTrialRequestUnsuccesful = Localization.GetString("messageErrorOccuredDuringTrialRequest", "Error occurred while getting free trial code. Please contact support.");


                    // Captured on the calling thread so the final continuation can show the form
                    // there.
                    var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    Task.Factory.StartNew(() =>
                    {
                        TrialRequest tr = new TrialRequest();
                        tr.ClientData = ClientInfo.ClientInfoSingleton;
                        try
                        {
                            // Failure to read the machine name is ignored and the request still
                            // goes out.
                            tr.ClientData.ComputerID = System.Environment.MachineName;
                        }
                        catch { }

                        // A feature is requested only when an app is chosen for the trial;
                        // otherwise RequestedFeatures is sent as it is.
                        if (ApplicationControllers.AppForTrial != null)
                        {
                            tr.RequestedFeatures.Add(ApplicationControllers.AppForTrial.AppShortName);
                        }

                        string url = ThemeManager.GetValue("ActionsUrl") + "trial";

                        var webResponse = SenClientInfoAndGetResponse(tr, url);
                        if (webResponse != null)
                        {
                            using (webResponse)
                            {
                                string streamReadResult = new System.IO.StreamReader(webResponse.GetResponseStream()).ReadToEnd();

                                // Success is judged by the raw body containing both substrings
                                // anywhere; for example, a body of {"success":1} passes.
                                if (streamReadResult.Contains("success") && streamReadResult.Contains("1"))
                                {
                                    messageTrialRequestUnsuccesful = string.Format(Localization.GetString("messageFreeTrialActivationCodeSend", "Free trial activation code sent to - {0}.\nPlease check Your email.\n\nIf you don’t receive the confirmation email containing the activation code right away, please check your Junk/Spam folder."), tr.ClientData.Email);
                                }
                                else
                                {
                                    string readResponseMessage = ReadResponseMessage(streamReadResult);
                                    if (!string.IsNullOrWhiteSpace(readResponseMessage))
                                    {
                                        messageTrialRequestUnsuccesful = string.Format(Localization.GetString("messageErrorOccuredDuringTrialRequestWithParams", "Error occurred while getting free trial:\n{0}\nPlease contact support."), readResponseMessage);
                                    }
                                }
                            }
                        }
                    })
                   .ContinueWith(uiTask =>
                   {
                       // Runs after the background task whatever its outcome, because no
                       // continuation options restrict it.
                       ModalContentMessageBoxUtils.ShowTrialSubmitForm(messageTrialRequestUnsuccesful);
                   }, taskScheduler);
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads the whole body and extracts its error text. Any failure while reading yields an
        /// empty string.
        /// </summary>
        public static string ReadResponseMessage(System.Net.WebResponse webResponse)
        {
            try
            {
                string streamReadResult = new System.IO.StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                return ReadResponseMessage(streamReadResult);
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Parses the body as JSON into Rootobject and returns its error member. For example,
        /// {"error":"Email already used"} gives Email already used. Non-JSON text or a blank error
        /// gives an empty string.
        /// </summary>
        private static string ReadResponseMessage(string webResponseMessage)
        {
            string readResponseMessage = string.Empty;
            try
            {
                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                var ro = ser.Deserialize<Rootobject>(webResponseMessage);
                if (ro != null && !string.IsNullOrWhiteSpace(ro.error))
                {
                    readResponseMessage = ro.error;
                }
            }
            catch
            {
                readResponseMessage = string.Empty;
            }
            return readResponseMessage;
        }

        /// <summary>
        /// Every condition must hold: the key is non-empty, exactly ActivationKeyRequiredLength
        /// characters long, accepted by SpAgent's format check, and no activation is running.
        /// </summary>
        private bool CanActivate()
		{
            return !string.IsNullOrEmpty(ActivationKey)
                && ActivationKey.Length == ActivationKeyRequiredLength
                && IsActivationKeyWellFormed()
                && IsActivationInProgress == false;
		}

		/// <summary>
		/// Chains three continuations onto the SpAgent activation. The first records the result on
		/// the UI thread. The second, on the thread pool, raises ActivationCompleated and clears
		/// the in-progress flag. The third, back on the UI thread, refreshes the shop and either
		/// offers installation or shows the error.
		/// </summary>
		private void ActivateOnline()
		{
			// Set first so the command disables at once and a second activation can't start.
			SetActivationInProgress(true);
			LastActivationResultMessage = string.Empty;

            var uiContext = TaskScheduler.FromCurrentSynchronizationContext();

            SpAgent.Product.Activation.OnlineActivateAsync(ActivationKey)
                .ContinueWith(task =>
                {
                    if (task.IsFaulted) // no exception from here must reach the bottom task or UI will crash
                    {
                        // Flatten unwraps nested AggregateExceptions, so the shown message comes
                        // from the underlying failure.
                        var message = task.Exception.Flatten().InnerException.Message;
                        LastActivationResultMessage = Localization.GetString("labelErrorMessage", "Error:") + " " + message;
                        LastActivationSucceeded = false;
                    }
                    else
                    {
                        LastActivationResultMessage = Localization.GetString("messageSuccessfullyActivated", "Successfully activated!");
                        LastActivationSucceeded = true;
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, uiContext)
                .ContinueWith(uiThreadtask =>
                {
                    // Runs on the thread pool even if the previous step threw, so the event and
                    // the flag reset happen on every outcome.
                    ActivationIsCompleated(uiContext);
                    SetActivationInProgress(false);
                }, TaskScheduler.Default)
                .ContinueWith(onUi =>
                {
                    ApplicationControllers.RefreshActivationInShop();

                    if (LastActivationSucceeded)
                    {
                        // The license is looked up, and the key copied, before ActivationKey is
                        // emptied; the copy feeds the install question and the report.
                        var licenseModel = ActivatedAppsController.ValidLicencesSingleton.GetLicenceByActivationKey(ActivationKey);
                        var currentActivatedLicenseKey = ActivationKey;
                        ActivationKey = string.Empty;
                        if (licenseModel != null)
                        {
                            // Not awaited, so this continuation finishes while the question dialog
                            // is still open.
                            InstallAppsQuestion(licenseModel.Features.ToList(), currentActivatedLicenseKey, licenseModel);
                        }
                    }
                    else
                    {
                        MessageBoxUtils.ShowErrorMessage(this.LastActivationResultMessage);
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, uiContext);
        }

        /// <summary>
        /// Lists the activated apps by name and offers to install them when any can be installed;
        /// otherwise it shows a ready message. Afterwards it reports the activation.
        /// </summary>
        private async Task InstallAppsQuestion(List<string> activatedApps, string activationKey, LicenseItemModel activatedLicense)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(activatedApps))
            {
                String activatedToolsMsg = String.Empty;
                List<string> activatedAppNames = ApplicationControllers.MyApps.GetAppNamesFromShopByFeatures(activatedApps);
                // Each name is quoted on its own line; names A and B give "A", a line break, then
                // "B" and a trailing line break.
                activatedAppNames.ForEach(x => activatedToolsMsg = activatedToolsMsg + "\"" + x + "\"\n");

                if (ApplicationControllers.CheckIfAnyAppCouldBeInstalledAfterActivation(activatedApps))
                {
                    // The singular or plural prompt is chosen by the number of activated features,
                    // not by the number of resolved names.
                    bool yesNoResult = await ModalContentMessageBoxUtils.ShowYesNoMessage(
                        activatedToolsMsg + "\n"
                        + Localization.GetString("messageSuccessfullyActivated", "Successfully activated!") + "\n\n"
                        + (activatedApps.Count == 1
                        ? Localization.GetString("messageInstallActivatedApp", "Would You like to install activated app now?")
                        : Localization.GetString("messageInstallActivatedApps", "Would You like to install activated apps now?")
                        ));

                    if (yesNoResult)
                    {
                        ApplicationControllers.InstallAllAfterActivation(activatedApps);
                    }

                }
                else
                    ModalContentMessageBoxUtils.ShowMessage(
                        activatedToolsMsg + "\n"
                        + Localization.GetString("messageSuccessfullyActivated", "Successfully activated!") + "\n\n"
                        + Localization.GetString("messageTOOLS4BIMisReadyToGo", "TOOLS 4 BIM is ready to Go.") + "\n"
                        + Localization.GetString("messageClickonToolstabtogetstarted", "Click on Tools tab to get started.")
                        );

                // The report is sent whatever the user answered, but only if app names were
                // resolved and the key isn't blank.
                if (!CollectionUtils.IsNullOrEmptyIList(activatedAppNames)
                    && !string.IsNullOrWhiteSpace(activationKey))
                {
                    ActivationModel.SendClientInfo(activatedAppNames, activationKey, activatedLicense);
                }
            }
        }

        /// <summary>
        /// Fire-and-forget: posts the client details, key, license properties and app names to the
        /// activation endpoint on a background task, swallowing every exception.
        /// </summary>
        internal static void SendClientInfo(List<string> activatedAppNames, string activationKey, LicenseItemModel activatedLicense)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    TrialRequest tr = new TrialRequest();
                    tr.ClientData = ClientInfo.ClientInfoSingleton;
                    try
                    {
                        tr.ClientData.ComputerID = System.Environment.MachineName;
                    }
                    catch { }
                    tr.ActivationKey = activationKey;
                    if (activatedLicense != null)
                    {
                        // A failure while copying license properties leaves the remaining fields
                        // unset but still sends the request.
                        try
                        {
                            tr.LicenseType = activatedLicense.LicenseType;
                            tr.ValidUntil = activatedLicense.ValidUntil;
                            tr.IsTrial = activatedLicense.IsTrial;
                            tr.IsSubscription = activatedLicense.IsSubscription;
                            tr.IsNetworkLicence = activatedLicense.IsNetworkLicence;
                        }
                        catch { }
                    }
                    if (!CollectionUtils.IsNullOrEmptyIList(activatedAppNames))
                    {
                        tr.RequestedFeatures.AddRange(activatedAppNames);
                    }
                    string url = ThemeManager.GetValue("ActionsUrl") + "activation";

                    var webResponse = SenClientInfoAndGetResponse(tr, url);
                    if (webResponse != null)
                    {
                        using (webResponse)
                        {
                            // The body is read and discarded; nothing uses the result.
                            string result = new System.IO.StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                        }
                    }
                }
                catch { }
            });
        }

        /// <summary>
        /// Posts tr to url and returns the response, which the caller must dispose. On any failure
        /// it shows an error message and returns null.
        /// </summary>
        static System.Net.WebResponse SenClientInfoAndGetResponse(TrialRequest tr, string url)
        {
            System.Net.WebResponse response = null;
            try
            {
                var httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                try
                {
                    // GetProxy returns the destination itself when the default proxy is bypassed.
                    // A proxy is set, with the default network credentials, only when it maps the
                    // URL elsewhere. Proxy errors are ignored and the request goes direct.
                    if (Start.UseDefaultProxy && !Equals(System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), url))
                    {
                        var proxyaddress = System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                        var proxy = new System.Net.WebProxy(proxyaddress, false);
                        proxy.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        httpWebRequest.Proxy = proxy;
                    }
                }
                catch { }

                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest.Method = "POST";

                // The whole request is one form field, data, holding the URL-encoded JSON
                // serialisation of tr.
                string postData = "data=" + System.Web.HttpUtility.UrlEncode(new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(tr));
                byte[] data = System.Text.Encoding.UTF8.GetBytes(postData);
                // Set from the UTF-8 byte count, which exceeds the character count when the JSON
                // holds non-ASCII text.
                httpWebRequest.ContentLength = data.Length;
                using (System.IO.Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                response = httpWebRequest.GetResponse();
            }
            catch (Exception x)
            {
                Utils.MessageBoxUtils.ShowErrorMessage(string.Format(Localization.GetString("messageUnexpectedConnectionError", "Unexpected connection to:\n{0},\nerror occurred:\n{1}"), url, x.Message));
            }
            return response;
        }

        /// <summary>
        /// Passes the UI scheduler on to the handler; with no handler registered it does nothing.
        /// </summary>
        private static void ActivationIsCompleated(TaskScheduler uiContext)
		{
			if (ActivationCompleated != null)
			{
				ActivationCompleated(uiContext);
			}
		}

		private void SetActivationInProgress(bool isInProgress)
		{
			IsActivationInProgress = isInProgress;
		}

		/// <summary>
		/// Applies the same character mapping as the ActivationKey setter to a copy, then defers to
		/// SpAgent's format check. A null or blank key skips the mapping.
		/// </summary>
		private bool IsActivationKeyWellFormed()
		{
			string activationKeyForValidate = ActivationKey;
			try
			{
				if (!string.IsNullOrWhiteSpace(activationKeyForValidate))
				{
					activationKeyForValidate = activationKeyForValidate.Replace("—", "-");
                    activationKeyForValidate = activationKeyForValidate.Replace("–", "-");
                    activationKeyForValidate = activationKeyForValidate.Replace("‐", "-");
                    activationKeyForValidate = activationKeyForValidate.Replace("¯", "-");
                }
			}
			catch { }
			return SpAgent.Product.Activation.IsWellFormedKey(activationKeyForValidate);
		}
	}
}
