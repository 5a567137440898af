/*
 * Backs a dialog that shows and toggles the network modes of one USB-connected device (Bluetooth,
 * Wi-Fi access point mode and Wi-Fi client mode) and opens the wireless, access point and Ethernet
 * setup screens for it. A caller resolves the device by serial number through LoadConfigurations,
 * which looks it up in the network configuration manager's USB device list. Once
 * ConfigurationsLoaded is true, each activation re-reads the live mode states from the device. The
 * three toggle methods wrap each device call in a busy indicator and a timeout helper, and change
 * the bound flags only on success. A successful enable clears the other two mode flags, and
 * failures are logged and shown as error prompts.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velnonor.Ux.DataModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public partial class NetworkConfigurationViewModel : DialogViewModelBase, INetworkConfiguration, IHelpContext
    {
        /// <summary>
        /// Services are injected once by the constructor; the factory builds the setup screens that
        /// the Configure methods navigate to.
        /// </summary>
        private readonly IViewModelsFactory _viewModelsFactory;
        private readonly INetworkConfigurationManager _networkConfigurationManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IPromptManager _promptManager;
        private readonly INavigationService _navigationService;
        private readonly ILogger _logger;
        /// <summary>
        /// The device that every toggle, status query and setup screen works against;
        /// DeviceSerialNumber reports an empty string while it is null.
        /// </summary>
        private INetworkConfigurationUsbDevice _device;
        /// <summary>
        /// The Available flags decide which status queries OnActivate sends, while the Enable flags
        /// hold the device modes as last read or last changed successfully.
        /// </summary>
        private bool _bluetoothAvailable;
        private bool _bluetoothEnable;
        private bool _wirelessNetworkAvailable;
        private bool _ethernetNetworkAvailable;
        private bool _configurationsLoaded;
        private bool _wifiApModeEnable;
        private bool _wifiClientModeEnable;

        public NetworkConfigurationViewModel(IViewModelsFactory viewModelsFactory,
                                             INetworkConfigurationManager networkConfigurationManager,
                                             IBusyIndicatorService busyIndicatorService,
                                             IPromptManager promptManager,
                                             INavigationService navigationService)
        {
            _viewModelsFactory = viewModelsFactory;
            _networkConfigurationManager = networkConfigurationManager;
            _busyIndicatorService = busyIndicatorService;
            _promptManager = promptManager;
            _navigationService = navigationService;
            // ForContext with the runtime type tags each log event with that type as its source
            // context, so a derived view model logs under its own type.
            _logger = Log.ForContext(GetType());

            Title = Resources.NetworkConfigurationTitle;

            // A single crumb, already checked, standing for this page.
            BreadCrumbItems = new ObservableCollection<BreadCrumbItem>
                              {
                                  new()
                                  {
                                      Description = Resources.NetworkConfigurationBreadCrumbTitle,
                                      IsChecked = true,
                                  },
                              };

            // Going back closes this dialog; see OnGoBack.
            GoBackCommand = new RelayCommand(OnGoBack);
        }

        /// <summary>
        /// Gates OnActivate: while false, activation sends no device queries. The setter raises a
        /// change notice on every assignment, even when the value is unchanged.
        /// </summary>
        public bool ConfigurationsLoaded
        {
            get => _configurationsLoaded;
            set
            {
                _configurationsLoaded = value;
                NotifyOfPropertyChange(nameof(ConfigurationsLoaded));
            }
        }

        public ObservableCollection<BreadCrumbItem> BreadCrumbItems { get; set; }

        /// <summary>
        /// Returns an empty string rather than null when no device is held.
        /// </summary>
        public string DeviceSerialNumber
        {
            get
            {
                if (_device != null)
                {
                    return _device.SerialNumber;
                }

                return string.Empty;
            }
        }

        public bool WirelessNetworkAvailable
        {
            get => _wirelessNetworkAvailable;
            set
            {
                _wirelessNetworkAvailable = value;
                NotifyOfPropertyChange(() => WirelessNetworkAvailable);
            }
        }

        public bool WifiApModeEnable
        {
            get => _wifiApModeEnable;
            set
            {
                _wifiApModeEnable = value;
                NotifyOfPropertyChange(nameof(WifiApModeEnable));
            }
        }

        public bool WifiClientModeEnable
        {
            get => _wifiClientModeEnable;
            set
            {
                _wifiClientModeEnable = value;
                NotifyOfPropertyChange(nameof(WifiClientModeEnable));
            }
        }

        public bool EthernetNetworkAvailable
        {
            get => _ethernetNetworkAvailable;
            set
            {
                _ethernetNetworkAvailable = value;
                NotifyOfPropertyChange(() => EthernetNetworkAvailable);
            }
        }

        public bool BluetoothAvailable
        {
            get => _bluetoothAvailable;
            set
            {
                _bluetoothAvailable = value;
                NotifyOfPropertyChange(() => BluetoothAvailable);
            }
        }

        /// <summary>
        /// Unlike the other flag setters, this one ignores an assignment equal to the current value
        /// and raises no notice, so the update methods re-raise BluetoothEnable explicitly when the
        /// view must re-read it.
        /// </summary>
        public bool BluetoothEnable
        {
            get => _bluetoothEnable;
            set
            {
                if (value == _bluetoothEnable)
                {
                    return;
                }

                _bluetoothEnable = value;
                NotifyOfPropertyChange(() => BluetoothEnable);
            }
        }

        public RelayCommand GoBackCommand { get; set; }

        /// <summary>
        /// Resolves the device by serial number and passes the result, null when it is not found or
        /// the lookup fails, to the overload taking a device, returning that overload's result
        /// unchanged.
        /// </summary>
        public async Task<bool> LoadConfigurations(string deviceSerialNumber)
        {
            var networkDevice = await GetUsbDeviceReference(deviceSerialNumber);
            return await LoadConfigurations(networkDevice);
        }

        /// <summary>
        /// Switches Bluetooth on the device and sets BluetoothEnable only when the call reports
        /// success. Example: isEnable true with a true result sets BluetoothEnable true and both
        /// WifiApModeEnable and WifiClientModeEnable false.
        /// </summary>
        public async Task UpdateBluetoothState(bool isEnable)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information($"Update Bluetooth State: {isEnable}");

                // 15000 is passed as the helper's timeout; any exception from the helper or the
                // device call lands in the catch below.
                var enableBluetoothResult = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.EnableBluetooth(isEnable), 15000);

                if (enableBluetoothResult)
                {
                    BluetoothEnable = isEnable;
                    if (BluetoothEnable)
                    {
                        WifiApModeEnable = false;
                        WifiClientModeEnable = false;
                    }

                    // Returning here skips the closing notice, and finally still hides the busy
                    // indicator.
                    return;
                }
                else
                {
                    _logger.Error($"An error occurred while {(isEnable ? "enabling" : "disabling")} Bluetooth.");
                    // On a false result the flag stays unchanged and the prompt matches the
                    // attempted direction.
                    _promptManager.ShowPrompt(isEnable
                                                  ? new Prompt(Resources.NetworkConfiguration_ErrorOnEnableBluetooth, PromptCategory.Error)
                                                  : new Prompt(Resources.NetworkConfiguration_ErrorOnDisableBluetooth, PromptCategory.Error));
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"An error occurred while {(isEnable ? "enabling" : "disabling")} Bluetooth.");
                _promptManager.ShowPrompt(isEnable
                                              ? new Prompt(Resources.NetworkConfiguration_ErrorOnEnableBluetooth, PromptCategory.Error)
                                              : new Prompt(Resources.NetworkConfiguration_ErrorOnDisableBluetooth, PromptCategory.Error));
            }
            finally
            {
                // Runs on every exit from the try, including the early return, so the indicator
                // shown above is hidden again.
                _busyIndicatorService.HideBusyIndicator();
            }

            // Reached only after a false result or an exception. Because the setter ignores
            // re-assigning the same value, this notice is what makes a bound toggle re-read the
            // unchanged stored state.
            NotifyOfPropertyChange(() => BluetoothEnable);
        }

        /// <summary>
        /// Enabling reconnects the device's Wi-Fi client mode and disabling disconnects it. Only a
        /// successful result changes WifiClientModeEnable, and a successful enable also clears the
        /// access point and Bluetooth flags.
        /// </summary>
        public async Task UpdateWifiClientMode(bool isEnable)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information($"Update Wifi Client Mode: {isEnable}");

                bool enableWiFiToNetworkResult;

                if (isEnable)
                {
                    enableWiFiToNetworkResult = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.WiFiClientModeReconnect(), 15000);
                }
                else
                {
                    enableWiFiToNetworkResult = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.WiFiClientModeDisconnect(), 15000);
                }

                if (enableWiFiToNetworkResult)
                {
                    WifiClientModeEnable = isEnable;
                    if (WifiClientModeEnable)
                    {
                        WifiApModeEnable = false;
                        // BluetoothEnable's setter ignores this when Bluetooth is already off, so
                        // no notice is raised in that case.
                        BluetoothEnable = false;
                    }
                }
                else
                {
                    // The flag is not assigned on failure, so this notice lets a bound toggle
                    // re-read its unchanged value before the error is logged and prompted.
                    NotifyOfPropertyChange(() => WifiClientModeEnable);
                    _logger.Error(isEnable
                                      ? "Failed to enable previous WiFi to Network configuration."
                                      : "An error occurred while disabling WiFi to Network.");
                    _promptManager.ShowPrompt(isEnable
                                                  ? new Prompt(Resources.NetworkConfiguration_ErrorOnEnableWifiToNetwork, PromptCategory.Error)
                                                  : new Prompt(Resources.NetworkConfiguration_ErrorOnDisableWifiToNetwork, PromptCategory.Error));
                }
            }
            catch (Exception ex)
            {
                // The exception path re-raises WifiClientModeEnable, like the
                // false-result path above.
                NotifyOfPropertyChange(() => WifiClientModeEnable);
                _logger.Error(ex, isEnable
                                      ? "Failed to enable previous WiFi to Network configuration"
                                      : "An error occurred while disabling WiFi to Network.");
                _promptManager.ShowPrompt(isEnable
                                              ? new Prompt(Resources.NetworkConfiguration_ErrorOnEnableWifiToNetwork, PromptCategory.Error)
                                              : new Prompt(Resources.NetworkConfiguration_ErrorOnDisableWifiToNetwork, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateWifiClientMode for access point mode: enable or
        /// disable it on the device, set WifiApModeEnable only on success, and on a successful
        /// enable clear the client mode and Bluetooth flags.
        /// </summary>
        public async Task UpdateWifiApModeState(bool isEnable)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information($"Update Wifi Ap Mode State: {isEnable}");

                bool enableWifiAccessPointResult;

                if (isEnable)
                {
                    enableWifiAccessPointResult = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.WiFiAPModeEnable(), 15000);
                }
                else
                {
                    enableWifiAccessPointResult = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.WiFiAPModeDisable(), 15000);
                }

                if (enableWifiAccessPointResult)
                {
                    WifiApModeEnable = isEnable;
                    if (WifiApModeEnable)
                    {
                        WifiClientModeEnable = false;
                        BluetoothEnable = false;
                    }
                }
                else
                {
                    // Re-raises the unchanged flag so the view re-reads it after the failed
                    // switch.
                    NotifyOfPropertyChange(() => WifiApModeEnable);
                    _logger.Error($"An error occurred while {(isEnable ? "enabling" : "disabling")} WiFi to PC.");
                    _promptManager.ShowPrompt(isEnable
                                                  ? new Prompt(Resources.NetworkConfiguration_ErrorOnEnableWifiApMode, PromptCategory.Error)
                                                  : new Prompt(Resources.NetworkConfiguration_ErrorOnDisableWifiApMode, PromptCategory.Error));
                }
            }
            catch (Exception ex)
            {
                NotifyOfPropertyChange(() => WifiApModeEnable);
                _logger.Error(ex, $"An error occurred while {(isEnable ? "enabling" : "disabling")} WiFi to PC.");
                _promptManager.ShowPrompt(isEnable
                                              ? new Prompt(Resources.NetworkConfiguration_ErrorOnEnableWifiApMode, PromptCategory.Error)
                                              : new Prompt(Resources.NetworkConfiguration_ErrorOnDisableWifiApMode, PromptCategory.Error));
            }
            finally
            {
                // Hides the indicator on success, on a false result and after a caught exception
                // alike.
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Opens the wireless client setup screen for the current device. The factory builds the
        /// screen, StartConfiguration decides whether to go on, and navigation happens only on
        /// true. With no catch, exceptions reach the caller after finally hides the busy indicator.
        /// </summary>
        public async Task ConfigureWireless()
        {
            try
            {
                var configureSelectedNetwork = _viewModelsFactory.GetInstance<WirelessNetworkConfigViewModel, INetworkConfigViewModel>();

                if (!await configureSelectedNetwork.StartConfiguration(_device))
                {
                    return;
                }

                // The cast requires the factory's instance to also implement IDialog, otherwise it
                // throws InvalidCastException.
                _navigationService.NavigateTo((IDialog)configureSelectedNetwork);
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Same flow as ConfigureWireless, using the access point setup screen.
        /// </summary>
        public async Task ConfigureWirelessApMode()
        {
            try
            {
                var configureSelectedNetwork = _viewModelsFactory.GetInstance<WirelessApNetworkConfigViewModel, INetworkConfigViewModel>();

                if (!await configureSelectedNetwork.StartConfiguration(_device))
                {
                    return;
                }

                _navigationService.NavigateTo((IDialog)configureSelectedNetwork);
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Same flow as ConfigureWireless, using the Ethernet setup screen.
        /// </summary>
        public async Task ConfigureEthernet()
        {
            try
            {
                var configureSelectedNetwork = _viewModelsFactory.GetInstance<EthernetNetworkConfigViewModel, INetworkConfigViewModel>();

                if (!await configureSelectedNetwork.StartConfiguration(_device))
                {
                    return;
                }

                _navigationService.NavigateTo((IDialog)configureSelectedNetwork);
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// As an async void override, the activation call returns to its caller at the first await,
        /// so exceptions from the status queries are handled by the catch below rather than by the
        /// caller.
        /// </summary>
        protected override async void OnActivate()
        {
            if (!ConfigurationsLoaded)
            {
                return;
            }

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                // Access point and client status are read only when WirelessNetworkAvailable is
                // true. Both ModeEnabled and Connected count as on, so a mode that is enabled but
                // not connected still shows as enabled.
                if (WirelessNetworkAvailable)
                {
                    var wifiToPcModeStatus = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.GetWiFiAPModeStatus(), 15000);
                    WifiApModeEnable = wifiToPcModeStatus.ConnectionStatus == WiFiAPConnectionStatus.ModeEnabled ||
                                       wifiToPcModeStatus.ConnectionStatus == WiFiAPConnectionStatus.Connected;

                    var wifiToNetworkStatus = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.GetWiFiClientModeStatus(), 15000);
                    WifiClientModeEnable = wifiToNetworkStatus.ConnectionStatus == WiFiClientConnectionStatus.ModeEnabled ||
                                           wifiToNetworkStatus.ConnectionStatus == WiFiClientConnectionStatus.Connected;
                }

                // Bluetooth is queried only when BluetoothAvailable is true; assigning through the
                // setter raises a notice only if the value differs.
                if (BluetoothAvailable)
                {
                    var bluetoothEnabled = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.IsBluetoothEnabled(), 15000);
                    BluetoothEnable = bluetoothEnabled;
                }
            }
            catch (Exception ex)
            {
                // A single prompt covers a failure in any of the three queries, and flags updated
                // by queries that finished before the failure keep their new values.
                _logger.Error(ex, "An error occurred while loading device network configurations.");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfiguration_ErrorLoadingDeviceConfiguration,
                                                     PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Takes the first device whose SerialNumber matches by ordinal, case-sensitive
        /// string.Equals. Returns null when nothing matches or serialNumber is null. It also
        /// returns null, after logging, when any step throws, for example a null device list or a
        /// null SerialNumber on an entry checked before the match.
        /// </summary>
        private async Task<INetworkConfigurationUsbDevice> GetUsbDeviceReference(string serialNumber)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var usbDevices = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.GetUsbDeviceList(), 15000);

                return usbDevices.FirstOrDefault(x => x.SerialNumber.Equals(serialNumber));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error getting network configuration");
                return null;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Going back only closes the dialog.
        /// </summary>
        private void OnGoBack()
        {
            Close();
        }

        /// <summary>
        /// Fixed help topic that IHelpContext reports for this dialog.
        /// </summary>
        public string HelpTopic => "Configuration";
    }
}
