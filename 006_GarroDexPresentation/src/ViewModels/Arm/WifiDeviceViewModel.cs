/*
 * Presents one Wi-Fi network device for listing, selection and registry toggling, reading most
 * details through a cast of the wrapped device to INetworkConfigurationEthernetDevice, so the
 * device must also implement that interface. Registry changes are written to the device first,
 * then pushed to the host adapter with a 15-second timeout, and the flag is reverted on failure.
 * Connecting and deleting report outward through the event aggregator. Each adapter call runs
 * between showing and hiding the busy indicator.
 */
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;
using System;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class WifiDeviceViewModel : NetworkBaseDeviceViewModel, INetworkEthernetDevice
    {
        private INetworkConfigurationWiFiDevice _device;
        private readonly INetworkConfigurationHostAdapter _networkConfigurationHostAdapter;
        /// <summary>
        /// Null means no connection type was supplied, which makes both connection flags false.
        /// </summary>
        private readonly GarroDexConnectionType? _isConnectedOver;
        private readonly ILogger _logger;

        #region Constructor

        public WifiDeviceViewModel(INetworkConfigurationWiFiDevice device, IEventAggregator eventAggregator,
            IBusyIndicatorService busyIndicatorService, IPromptManager promptManager,
            INetworkConfigurationHostAdapter networkConfigurationHostAdapter, GarroDexConnectionType? isConnectedOver = null) :
            base(eventAggregator, busyIndicatorService, promptManager)
        {
            Device = device;
            _networkConfigurationHostAdapter = networkConfigurationHostAdapter;
            _isConnectedOver = isConnectedOver;
            _logger = Log.ForContext(GetType());
        }

        #endregion Constructor

        #region Properties

        public INetworkConfigurationWiFiDevice Device
        {
            get { return _device; }
            private set
            {
                _device = value;
                OnPropertyChanged(string.Empty);
            }
        }

        public override int ConnectionId => ((INetworkConfigurationEthernetDevice)_device).ConnectionId;

        public override string SerialNumber => ((INetworkConfigurationEthernetDevice)_device).SerialNumber;

        public string Description => ((INetworkConfigurationEthernetDevice)_device).Description;

        public string FirmwareVersion => ((INetworkConfigurationEthernetDevice)_device).FirmwareVersion;

        public string IpAddress => ((INetworkConfigurationEthernetDevice)_device).IpAddress;

        public string MacAddress => ((INetworkConfigurationEthernetDevice)_device).MacAddress;

        /// <summary>
        /// Maps RSSI to a 1–5 bar count where lower RSSI gives more bars, for example 25 gives 5,
        /// 65 gives 4, 75 gives 2, and 80 or above gives 1.
        /// </summary>
        public int SignalStrength
        {
            get
            {
                if (_device.RSSI < 30)
                {
                    return 5;
                }
                else if (_device.RSSI < 67)
                {
                    return 4;
                }
                else if (_device.RSSI < 70)
                {
                    return 3;
                }
                else if (_device.RSSI < 80)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }

        public override bool IsRegistryDefined => ((INetworkConfigurationEthernetDevice)_device).IsRegistryDefined;

        /// <summary>
        /// True only when the connection type is DIRECT_WIFI.
        /// </summary>
        public bool IsDeviceConnect => _isConnectedOver.HasValue && _isConnectedOver == GarroDexConnectionType.DIRECT_WIFI;

        /// <summary>
        /// True when a connection type other than DIRECT_WIFI was supplied.
        /// </summary>
        public bool IsDeviceConnectedOverDistinctType => _isConnectedOver.HasValue && _isConnectedOver != GarroDexConnectionType.DIRECT_WIFI;

        /// <summary>
        /// Requires both a direct Wi-Fi connection and a registry-defined device.
        /// </summary>
        public bool IsDeviceAvailableToConnect => IsDeviceConnect && IsRegistryDefined;

        #endregion Properties

        #region Actions

        /// <summary>
        /// Flips the flag on the device, pushes it to the adapter, and rolls the flag back on a
        /// false result or any exception, so the device keeps its old state when the push fails.
        /// </summary>
        public async Task UpdateIsRegistryDefined(bool isRegistryDefined)
        {
            // Skips the adapter call and the busy indicator when the requested state already
            // holds.
            if (((INetworkConfigurationEthernetDevice)Device).IsRegistryDefined == isRegistryDefined)
            {
                return;
            }

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information($"Update Is Registry Defined {isRegistryDefined}");
                ((INetworkConfigurationEthernetDevice)Device).IsRegistryDefined = isRegistryDefined;
                // The flag is set before this call, so the adapter receives the device with the
                // new state; a false result means the update failed without throwing.
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationHostAdapter.SetActiveWiFiDevices(new INetworkConfigurationWiFiDevice[] { Device }), 15000))
                {
                    ((INetworkConfigurationEthernetDevice)Device).IsRegistryDefined = !isRegistryDefined;
                    _logger.Error("An error occurred while updating device state.");
                    _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkDevicesManagement_ErrorOnUpdateDeviceState, PromptCategory.Error));
                    return;
                }
            }
            catch (TimeoutException ex)
            {
                ((INetworkConfigurationEthernetDevice)Device).IsRegistryDefined = !isRegistryDefined;
                _logger.Error(ex, "An error occurred while updating device state.");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkDevicesManagement_ErrorOnUpdateDeviceState, PromptCategory.Error));
                return;
            }
            catch (Exception ex)
            {
                ((INetworkConfigurationEthernetDevice)Device).IsRegistryDefined = !isRegistryDefined;
                // Other exceptions show their own message rather than the resource text.
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                return;
            }
            finally { _busyIndicatorService.HideBusyIndicator(); }

            // Reached only after a successful push; the notifications run after the finally block,
            // so the busy indicator is already hidden.
            if (!isRegistryDefined)
            {
                // A device taken out of the registry cannot stay selected.
                IsDeviceSelected = false;
            }
            NotifyOfPropertyChange(() => IsRegistryDefined);
            NotifyOfPropertyChange(() => IsDeviceAvailableToConnect);
        }

        public async Task ConnectToDevice()
        {
            // Only the serial number is sent; subscribers to the message act on it.
            var networkDeviceSelectedChanged = new NetworkDeviceSelectedChangedMessage() { DeviceSerialNumber = this.SerialNumber };
            await _eventAggregator.PublishOnUIThreadAsync(networkDeviceSelectedChanged);
        }

        public override void UpdateIsDeviceSelect(bool isSelected)
        {
            // Selecting is refused unless the device is connected over direct Wi-Fi, while
            // deselecting always reaches the base class.
            if (isSelected && !IsDeviceConnect)
            {
                return;
            }
            base.UpdateIsDeviceSelect(isSelected);
        }

        /// <summary>
        /// Only devices with a manually entered IP address can be deleted.
        /// </summary>
        public bool CanDelete => ((INetworkConfigurationEthernetDevice)_device).IsManualIpAddress;

        /// <summary>
        /// A false adapter result or any exception shows the removal error prompt; the busy
        /// indicator is hidden in every case.
        /// </summary>
        public async Task Delete()
        {
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationHostAdapter.Delete((INetworkConfigurationEthernetDevice)Device), 15000))
                {
                    _logger.Error("An error occurred removing the device.");
                    _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkDevicesManagement_ErrorOnRemovingNetworkDevice, PromptCategory.Error));
                    return;
                }
                // A selected or connected device waits five seconds with the busy indicator still
                // shown instead of publishing the deleted message. Only an unselected, unconnected
                // device asks subscribers to drop this view model.
                if (IsDeviceSelected || IsDeviceConnect)
                {
                    await Task.Delay(5000);
                }
                else
                {
                    var networkDeviceDeletedMessage = new NetworkDeviceDeletedMessage(this);
                    await _eventAggregator.PublishOnUIThreadAsync(networkDeviceDeletedMessage);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred removing the device.");
                _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_NetworkDevicesManagement_ErrorOnRemovingNetworkDevice), PromptCategory.Error));
                return;
            }
            finally { _busyIndicatorService.HideBusyIndicator(); }
        }

        #endregion Actions
    }
}
