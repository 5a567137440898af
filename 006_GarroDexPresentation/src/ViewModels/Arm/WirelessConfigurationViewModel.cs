/*
 * First step of the wireless setup: prepares the device's Wi-Fi client mode, loads its current
 * DHCP or static settings, and lets the user edit and validate the static IP address and subnet
 * mask before moving on. Edits go into CurrentModel through UpdateModelProperty and reach
 * OriginalModel, which NetworkConfigurations exposes to the later steps, only when
 * UpdateModelChanges runs. StartConfiguration must run first and returns whether the wizard may
 * continue. Validation errors are kept per property name and surfaced through HasErrors, GetErrors
 * and ErrorsChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Arm;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Core.ViewModels;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Arm
{
	public class WirelessConfigurationViewModel
		: TrackableViewModel<NetworkConfigurationModel>, IWirelessConfiguration
	{
		private readonly IPromptManager _promptManager;
		private readonly IBusyIndicatorService _busyIndicatorService;
		private readonly IEventAggregator _eventAggregator;

		/// <summary>
		/// Keys are "WifiStaticIp" and "WifiStaticSubnetMask", and an entry exists only while that
		/// field has errors.
		/// </summary>
		private readonly Dictionary<string, ICollection<string>> _propertiesValidationErrors = new Dictionary<string, ICollection<string>>();

		private INetworkConfigurationUsbDevice _device;
		/// <summary>
		/// Set to true when StartConfiguration finishes, whether it succeeded or not.
		/// </summary>
		private bool _configurationsLoaded;
		private readonly ILogger _logger;

		public WirelessConfigurationViewModel(IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator)
		{
			_promptManager = promptManager;
			_busyIndicatorService = busyIndicatorService;
			_eventAggregator = eventAggregator;
			_logger = Log.ForContext(GetType());
			// Tracking starts from an empty model until StartConfiguration loads the device's
			// values.
			SetOriginalModel(new NetworkConfigurationModel());
			// A text fragment from application settings. A static IP that contains it is rejected
			// as reserved.
			NetworkSubnetExclusion = Properties.Settings.Default.WallENetworkSubnetExclusion;
		}

		public string DeviceSerialNumber => _device != null ? _device.SerialNumber : string.Empty;

		public bool WirelessNetworkAvailable { get; set; }

		public bool ConfigurationsLoaded
		{
			get => _configurationsLoaded;
			set
			{
				_configurationsLoaded = value;
				NotifyOfPropertyChange(nameof(ConfigurationsLoaded));
			}
		}

		public string SelectedNetworkSSID { get; private set; }
		/// <summary>
		/// Exposes the committed model rather than CurrentModel, so the search and authentication
		/// steps see only values saved by UpdateModelChanges.
		/// </summary>
		public NetworkConfigurationModel NetworkConfigurations => OriginalModel;

		public IpConfigType WifiIpConfigType
		{
			get => CurrentModel.IpConfig;
			set
			{
				// No validation is run for this field. The static IP and mask setters validate
				// themselves.
				UpdateModelProperty(
					OriginalModel.IpConfig,
					CurrentModel.IpConfig,
					value,
					(newValue) => { CurrentModel.IpConfig = newValue; });
			}
		}

		public string WifiStaticIp
		{
			get => CurrentModel.Ip;
			set
			{
				UpdateModelProperty(
					OriginalModel.Ip,
					CurrentModel.Ip,
					value,
					(newValue) => { CurrentModel.Ip = newValue; });
				// CallerMemberName makes the property name "WifiStaticIp", which enables the
				// reserved-range check.
				ValidateNewSettingName(value);
			}
		}

		public string WifiStaticSubnetMask
		{
			get => CurrentModel.SubnetMask;
			set
			{
				UpdateModelProperty(
					OriginalModel.SubnetMask,
					CurrentModel.SubnetMask,
					value,
					(newValue) => { CurrentModel.SubnetMask = newValue; });
				ValidateNewSettingName(value);
			}
		}

		public string NetworkSubnetExclusion { get; set; }

		/// <summary>
		/// The sequence is: reject WallE devices without a prompt; check Wi-Fi support; reset
		/// client mode to defaults; read the current status; copy it into the properties; commit
		/// it; then push a static or DHCP address back to the device. Each failing step shows its
		/// own prompt and returns false.
		/// </summary>
		public async Task<bool> StartConfiguration(INetworkConfigurationUsbDevice device)
		{
			_device = device;

			// WallE type device does not support Wifi
			if (_device.Type == ArmType.WallE)
			{
				return false;
			}

			_logger.Information("Starting Wireless Configuration ...");
			_busyIndicatorService.ShowBusyIndicator();
			var isWiFiConnected = false;

			try
			{
				if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.IsWiFiSupported()))
				{
					await _promptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationNotAvailableForDevice, PromptCategory.Warning));
					return false;
				}

				if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.WiFiClientModeSetDefaultValues(60000), 60000))
				{
					await _promptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationFailedToLoadDefaultValues, PromptCategory.Error));
					return false;
				}

				// May be null. The properties are then left unchanged and the DHCP branch below
				// runs.
				IWiFiClientModeStatus wiFiClientModeStatus = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.GetWiFiClientModeStatus());
				if (wiFiClientModeStatus != null)
				{
					isWiFiConnected = wiFiClientModeStatus.ConnectionStatus == WiFiClientConnectionStatus.Connected;
					// Assigning through the setters records the values in CurrentModel and
					// validates the static fields.
					WifiIpConfigType = wiFiClientModeStatus.DHCP ? IpConfigType.Dhcp : IpConfigType.Static;
					if (!wiFiClientModeStatus.DHCP)
					{
						WifiStaticIp = wiFiClientModeStatus.StaticIpAddress;
						WifiStaticSubnetMask = wiFiClientModeStatus.SubnetMask;
						SelectedNetworkSSID = wiFiClientModeStatus.SSID;
						// Only the static fields just read from the device can have produced
						// errors at this point.
						if (_propertiesValidationErrors.Any())
						{
							_logger.Error("Invalid fields.");
							await _promptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationHasErrors, PromptCategory.Error, PromptInputType.Ok, true));
							return false;
						}
					}

					// Commits the loaded values so they become the baseline for undo and are what
					// NetworkConfigurations returns.
					UpdateModelChanges();
				}

				// A null status takes the else branch, so the device is set to DHCP.
				if (wiFiClientModeStatus != null && !wiFiClientModeStatus.DHCP)
				{
					if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.WiFiClientModeSetStaticAddress(WifiStaticIp, WifiStaticSubnetMask, 60000), 60000))
					{
						await _promptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationFailedToSetStaticIp, PromptCategory.Error));
						return false;
					}
				}
				else
				{
					if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.WiFiClientModeSetDhcpAddress(60000), 60000))
					{
						await _promptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationFailedToSetDhcpIp, PromptCategory.Error));
						return false;
					}
				}
			}
			catch (Exception e)
			{
				_logger.Error(e, "Invalid fields.");
				await _promptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationFailedToStartWirelessNetworkConfiguration, PromptCategory.Error));
				return false;
			}
			finally
			{
				_busyIndicatorService.HideBusyIndicator();
				// Runs on every exit, including the early returns with false.
				ConfigurationsLoaded = true;
				WirelessNetworkAvailable = true;
			}

			return true;
		}

		/// <summary>
		/// Errors block navigation only for a static configuration. With DHCP, leftover IP errors
		/// are ignored. The edits are committed before the message, so the search step receives the
		/// edited settings.
		/// </summary>
		public async void SearchNetworkBtn()
		{
			if (WifiIpConfigType == IpConfigType.Static && HasErrors)
			{
				_logger.Error("Invalid fields.");
				await _promptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationHasErrors, PromptCategory.Error, PromptInputType.Ok, true));
				return;
			}

			UpdateModelChanges();
			await _eventAggregator.PublishOnUIThreadAsync(new WirelessConfigurationMoveToSearchNetworkMessage());
		}

		public void UndoChangesBtn()
		{
			// Revalidating the restored values keeps the error dictionary in step with what is
			// displayed.
			UndoModelChanges(false);
			ValidateAllProperties();
		}

		public void CancelBtn()
		{
			Close();
		}

		private void ValidateAllProperties()
		{
			// Assigning each value to itself reruns the setters and so their validation.
			WifiStaticIp = WifiStaticIp;
			WifiStaticSubnetMask = WifiStaticSubnetMask;
		}

		/// <summary>
		/// Order: empty, then not exactly four dot-separated parts, then an empty part, then for
		/// the IP only a match on the exclusion text anywhere in the string. For example
		/// "192.168.1" gives the invalid-address message and "10..0.1" the empty-fields message.
		/// </summary>
		private void ValidateNewSettingName(string newValue, [CallerMemberName] string propertyName = null)
		{
			ICollection<string> validationErrors = new List<string>();

			if (string.IsNullOrEmpty(newValue))
			{
				validationErrors.Add(Properties.Resources.NetworkConfigurationIpAddressCanNotBeEmpty);
			}
			else
			{
				var ipAddressParts = newValue.Split('.');

				if (ipAddressParts.Length != 4)
				{
					validationErrors.Add(Properties.Resources.NetworkConfigurationIpAddressIsInvalid);
				}
				else if (ipAddressParts.Any(string.IsNullOrEmpty))
				{
					validationErrors.Add(Properties.Resources.NetworkConfigurationIpAddressHasEmptyFields);
				}
				else if(nameof(WifiStaticIp).Equals(propertyName) && !string.IsNullOrEmpty(NetworkSubnetExclusion) && newValue.Contains(NetworkSubnetExclusion))
				{
					validationErrors.Add(Properties.Resources.NetworkConfigurationIpAddressWithinReservedRange);
				}
			}

			// Entries are stored and announced the same way as in the authentication step.
			// Clearing is announced only when an entry existed.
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

		private void RaiseErrorsChanged(string propertyName)
		{
			ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
			NotifyOfPropertyChange(() => HasErrors);
		}

		public IEnumerable GetErrors(string propertyName)
		{
			// Returns null for an empty name or a field without errors.
			return !string.IsNullOrEmpty(propertyName) && _propertiesValidationErrors.ContainsKey(propertyName) ? _propertiesValidationErrors[propertyName] : null;
		}

		public bool HasErrors => _propertiesValidationErrors.Count > 0;
	}
}
