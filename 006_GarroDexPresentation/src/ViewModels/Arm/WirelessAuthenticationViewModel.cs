/*
 * Collects the password, security protocol and password format for the network picked in the
 * search step, validates the password, then asks the device to join that network using the IP
 * settings from the configuration step. StartConfiguration must supply the device and
 * StartAuthentication must supply the network and IP settings before any bound property is read,
 * because the password, protocol and format properties read and write the selected network object
 * directly. Validation results live in a dictionary keyed by property name, which feeds HasErrors,
 * GetErrors, ErrorsChanged and, through HasErrors, CanConfirmAuthenticationBtn. A successful
 * connect closes the dialog, and a failed one leaves it open after an error prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Arm;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Core.ViewModels;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Arm
{
	public class WirelessAuthenticationViewModel
		: DialogViewModelBase, IWirelessAuthentication
	{
		private readonly IPromptManager _promptManager;
		private readonly IBusyIndicatorService _busyIndicatorService;
		private readonly IEventAggregator _eventAggregator;

		/// <summary>
		/// Holds an entry only while that property has at least one message, so HasErrors is just a
		/// non-empty check.
		/// </summary>
		private readonly Dictionary<string, ICollection<string>> _propertiesValidationErrors = new Dictionary<string, ICollection<string>>();

		/// <summary>
		/// Assigned by StartConfiguration and used only when the connect request is sent.
		/// </summary>
		private INetworkConfigurationUsbDevice _device;
		/// <summary>
		/// The password, protocol and format properties dereference this object, so reading them
		/// before StartAuthentication throws a NullReferenceException.
		/// </summary>
		private NetworkDataModel _selectedNetwork;
		private NetworkConfigurationModel _networkConfiguration;

		private readonly ILogger _logger;

		public WirelessAuthenticationViewModel(IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator)
		{
			_promptManager = promptManager;
			_busyIndicatorService = busyIndicatorService;
			_eventAggregator = eventAggregator;
			_logger = Log.ForContext(GetType());
			AvailableWirelessSecurityProtocols = new List<SecurityType>
			{
				SecurityType.Open,
				SecurityType.Wpa2PersonalPassword,
				SecurityType.Wpa3PersonalPassword
			};

			AvailableWirelessPasswordFormats = new List<WifiPasswordFormatType>
			{
				WifiPasswordFormatType.Ascii,
				WifiPasswordFormatType.Hex
			};

			// Selection changes from the view go through these commands because the protocol and
			// format setters are private.
			SecurityProtocolChangedCommand = new RelayCommand<SecurityType>(OnSecurityProtocolChanged);
			PasswordFormatChangedCommand = new RelayCommand<WifiPasswordFormatType>(OnPasswordFormatChanged);
		}

		public NetworkConfigurationModel NetworkConfiguration
		{
			get => _networkConfiguration;
			private set
			{
				_networkConfiguration = value;
				NotifyOfPropertyChange(() => NetworkConfiguration);
			}
		}

		public NetworkDataModel SelectedNetwork
		{
			get => _selectedNetwork;
			// The other properties read through the new network object, so the view is told to
			// re-read them as well.
			private set
			{
				_selectedNetwork = value;
				NotifyOfPropertyChange(() => SelectedNetwork);
				NotifyOfPropertyChange(() => IsPasswordRequested);
				NotifyOfPropertyChange(() => WirelessPassword);
				NotifyOfPropertyChange(() => WirelessSecurityProtocol);
			}
		}

		public bool IsPasswordRequested => WirelessSecurityProtocol != SecurityType.Open;

		public string WirelessPassword
		{
			get => _selectedNetwork.Password;
			set
			{
				// Returning on an unchanged value skips notification and revalidation.
				if (value == _selectedNetwork.Password)
				{
					return;
				}

				_selectedNetwork.Password = value;
				NotifyOfPropertyChange(() => WirelessPassword);
				// CallerMemberName resolves to "WirelessPassword" here, which is the only name the
				// validator checks.
				ValidateNewSettingName(value);
				NotifyOfPropertyChange(() => CanConfirmAuthenticationBtn);
			}
		}

		public List<SecurityType> AvailableWirelessSecurityProtocols { get; protected set; }

		public SecurityType WirelessSecurityProtocol
		{
			get => _selectedNetwork.SecurityProtocol;
			private set
			{
				// The password is not revalidated here. Choosing Open makes IsPasswordRequested
				// false, so CanConfirmAuthenticationBtn becomes true even if password errors are
				// still stored.
				if (value == _selectedNetwork.SecurityProtocol)
				{
					return;
				}

				_selectedNetwork.SecurityProtocol = value;
				NotifyOfPropertyChange(() => WirelessSecurityProtocol);
				NotifyOfPropertyChange(() => IsPasswordRequested);
				NotifyOfPropertyChange(() => CanConfirmAuthenticationBtn);
			}
		}

		public WifiPasswordFormatType WirelessPasswordFormat
		{
			get => _selectedNetwork.PasswordFormat;
			private set
			{
				if (value == _selectedNetwork.PasswordFormat)
				{
					return;
				}

				// The hex rule depends on this value, but revalidation happens in
				// OnPasswordFormatChanged and not in this setter.
				_selectedNetwork.PasswordFormat = value;
				NotifyOfPropertyChange(() => WirelessPasswordFormat);
			}
		}

		public List<WifiPasswordFormatType> AvailableWirelessPasswordFormats { get; protected set; }

		public RelayCommand<SecurityType> SecurityProtocolChangedCommand { get; private set; }

		public RelayCommand<WifiPasswordFormatType> PasswordFormatChangedCommand { get; private set; }

		public void StartConfiguration(INetworkConfigurationUsbDevice device)
		{
			_device = device;
		}

		/// <summary>
		/// The property name is passed explicitly because CallerMemberName would give
		/// "StartAuthentication". Validating at once lets a password already on the network disable
		/// the confirm button straight away.
		/// </summary>
		public void StartAuthentication(NetworkDataModel selectedNetwork, NetworkConfigurationModel networkConfiguration)
		{
			SelectedNetwork = selectedNetwork;
			NetworkConfiguration = networkConfiguration;
			ValidateNewSettingName(WirelessPassword, nameof(WirelessPassword));
			NotifyOfPropertyChange(() => CanConfirmAuthenticationBtn);
		}

		/// <summary>
		/// True for an Open network whatever the errors, otherwise only when no property has
		/// errors.
		/// </summary>
		public bool CanConfirmAuthenticationBtn => (IsPasswordRequested && !HasErrors) || !IsPasswordRequested;

		/// <summary>
		/// The busy indicator is hidden in finally on every path. IP and mask are sent even when
		/// the DHCP flag is true. A false result from the helper within the 15000 timeout and a
		/// thrown exception lead to the same error prompt without closing the dialog. Only success
		/// closes it.
		/// </summary>
		public async Task ConfirmAuthenticationBtn()
		{
			_busyIndicatorService.ShowBusyIndicator();

			try
			{
				if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(
						() => _device.WiFiClientModeConnect(SelectedNetwork.Name,
															SelectedNetwork.Password,
															SelectedNetwork.SecurityProtocol,
															NetworkConfiguration.IpConfig == IpConfigType.Dhcp,
															NetworkConfiguration.Ip,
															NetworkConfiguration.SubnetMask), 15000))
				{
					_logger.Error("Invalid fields.");
					_promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationFailedToConnectToNetwork, PromptCategory.Error));
					return;
				}

				_promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationConnectToNetworkSucceed, PromptCategory.Success));
				Close();
			}
			catch (Exception e)
			{
				_logger.Error(e, "Invalid fields.");
				_promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationFailedToConnectToNetwork, PromptCategory.Error));
			}
			finally
			{
				_busyIndicatorService.HideBusyIndicator();
			}
		}

		public async Task ReturnToSearchNetworkBtn()
		{
			// The conductor handles this message by reactivating the search step.
			await _eventAggregator.PublishOnUIThreadAsync(new WirelessConfigurationMoveToSearchNetworkMessage());
		}

		public void CancelBtn()
		{
			Close();
		}

		private void OnSecurityProtocolChanged(SecurityType newSecurityProtocol)
		{
			WirelessSecurityProtocol = newSecurityProtocol;
		}

		private void OnPasswordFormatChanged(WifiPasswordFormatType newPasswordFormat)
		{
			WirelessPasswordFormat = newPasswordFormat;
			// Switching format can turn a valid password invalid, for example "ghijklmn" passes as
			// Ascii but fails the hex character check, so validation and the confirm button are
			// refreshed.
			ValidateNewSettingName(WirelessPassword, nameof(WirelessPassword));
			NotifyOfPropertyChange(() => CanConfirmAuthenticationBtn);
		}

		/// <summary>
		/// Only the first failing rule is reported: empty, then non-hex characters when the format
		/// is Hex, then a length outside 8 to 64. For example "abc" in Ascii gives the length
		/// message, and "0123456789abcdef" in Hex passes. Any other property name produces no
		/// errors and clears a stored entry.
		/// </summary>
		private void ValidateNewSettingName(string newValue, [CallerMemberName] string propertyName = null)
		{
			ICollection<string> validationErrors = new List<string>();
			// Anchored at both ends with "+", so the whole password must be hex digits.
			var hexValidator = new Regex("^[a-fA-F0-9]+$");
			if (propertyName == nameof(WirelessPassword))
			{
				if (string.IsNullOrEmpty(newValue))
				{
					validationErrors.Add(Properties.Resources.WifiAuthentivationPasswordIsEmpty);
				}
				else if(WirelessPasswordFormat==WifiPasswordFormatType.Hex && !hexValidator.IsMatch(newValue))
				{
					validationErrors.Add(Properties.Resources.WifiAuthentivationPasswordHexHasInvalidChars);
				}
				else if(newValue.Length < 8 || newValue.Length > 64)
				{
					validationErrors.Add(Properties.Resources.WifiAuthentivationPasswordLengthIsInvalid);
				}
			}
			
			// An entry is replaced and announced whenever errors exist. Removal is announced only
			// if the property had an entry before.
			if (validationErrors.Count > 0)
			{
				_propertiesValidationErrors[propertyName] = validationErrors;
				RaiseErrorsChanged(propertyName);
			}
			else if (_propertiesValidationErrors.ContainsKey(propertyName))
			{
				_propertiesValidationErrors.Remove(propertyName);
				RaiseErrorsChanged(propertyName);
			}
		}

		public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

		/// <summary>
		/// HasErrors is derived from the dictionary, so its change is announced together with
		/// ErrorsChanged.
		/// </summary>
		private void RaiseErrorsChanged(string propertyName)
		{
			ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
			NotifyOfPropertyChange(() => HasErrors);
		}

		public IEnumerable GetErrors(string propertyName)
		{
			// Returns null, not an empty sequence, for an empty name or a property without errors.
			return !string.IsNullOrEmpty(propertyName) && _propertiesValidationErrors.ContainsKey(propertyName) ? _propertiesValidationErrors[propertyName] : null;
		}

		public bool HasErrors => _propertiesValidationErrors.Count > 0;
	}
}
