/*
 * Presents one Ethernet network device as a list row whose description, addresses, firmware and
 * registry flag come straight from the wrapped device object. The optional connection type given
 * to the constructor decides whether the device counts as connected over the Ethernet SDK or over
 * another type, and that gates selection and connection availability. UpdateIsRegistryDefined and
 * Delete both call the host adapter under a 15-second timeout with the busy indicator shown. They
 * report failures as error prompts, and announce changes through property notifications or event
 * aggregator messages.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Services;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class EthernetDeviceViewModel : NetworkBaseDeviceViewModel, INetworkEthernetDevice
    {
        private INetworkConfigurationEthernetDevice _device;
        private readonly INetworkConfigurationHostAdapter _networkConfigurationHostAdapter;
        /// <summary>
        /// Null means no connection type was supplied, so IsDeviceConnect and
        /// IsDeviceConnectedOverDistinctType are both false.
        /// </summary>
        private readonly GarroDexConnectionType? _isConnectedOver;
        private readonly ILogger _logger;

        /// <param name="isConnectedOver">If set connection type is displayed
        /// instead of IsSelected checkbox</param>
        public EthernetDeviceViewModel(INetworkConfigurationEthernetDevice device,
            IEventAggregator eventAggregator,
            IBusyIndicatorService busyIndicatorService,
            IPromptManager promptManager,
            INetworkConfigurationHostAdapter networkConfigurationHostAdapter,
            GarroDexConnectionType? isConnectedOver = null)
            : base(eventAggregator, busyIndicatorService, promptManager)
        {
            Device = device;
            _networkConfigurationHostAdapter = networkConfigurationHostAdapter;
            _isConnectedOver = isConnectedOver;
            _logger = Log.ForContext(GetType());
        }

        public INetworkConfigurationEthernetDevice Device
        {
            get => _device;
            private set
            {
                _device = value;
                OnPropertyChanged("");
            }
        }

        public override int ConnectionId => _device.ConnectionId;

        public string Description => _device.Description;

        public string FirmwareVersion => _device.FirmwareVersion;

        public string IpAddress => _device.IpAddress;

        public override bool IsRegistryDefined => _device.IsRegistryDefined;

        public string MacAddress => _device.MacAddress;

        public override string SerialNumber => _device.SerialNumber;

        /// <summary>
        /// When a connection type is given, exactly one of this and
        /// IsDeviceConnectedOverDistinctType is true.
        /// </summary>
        public bool IsDeviceConnect => _isConnectedOver != null && _isConnectedOver.Value == GarroDexConnectionType.EthernetSDK;

        public bool IsDeviceConnectedOverDistinctType => _isConnectedOver != null && _isConnectedOver.Value != GarroDexConnectionType.EthernetSDK;

        /// <summary>
        /// Needs both an SDK connection and the registry flag, which is why UpdateIsRegistryDefined
        /// re-notifies it after changing the flag.
        /// </summary>
        public bool IsDeviceAvailableToConnect => IsDeviceConnect && IsRegistryDefined;

        public async Task UpdateIsRegistryDefined(bool isRegistryDefined)
        {
            // Does nothing when the flag already matches, so there is no adapter call, busy
            // indicator or notification.
            if (Device.IsRegistryDefined == isRegistryDefined)
                return;

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information($"Update Is Registry Defined {isRegistryDefined}");
                // The flag is written before the adapter call because SetActiveEthernetDevices
                // receives this same device. Each failure path below writes the opposite value
                // back, restoring the previous state.
                Device.IsRegistryDefined = isRegistryDefined;
                // The timeout is 15 * 1000 milliseconds, or 15 seconds. A false result, a
                // TimeoutException and any other exception all revert the flag; the first two show
                // a resource message and the last shows the exception's own message.
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationHostAdapter.SetActiveEthernetDevices(new[] { Device }),
                        15 * 1000))
                {
                    Device.IsRegistryDefined = !isRegistryDefined;
                    _logger.Error("An error occurred while updating device state.");
                    _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkDevicesManagement_ErrorOnUpdateDeviceState,
                        PromptCategory.Error));
                    return;
                }
            }
            catch (TimeoutException ex)
            {
                Device.IsRegistryDefined = !isRegistryDefined;
                _logger.Error(ex, "An error occurred while updating device state.");
                _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkDevicesManagement_ErrorOnUpdateDeviceState,
                    PromptCategory.Error));
                return;
            }
            catch (Exception ex)
            {
                Device.IsRegistryDefined = !isRegistryDefined;
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            // Reached only on success. Clearing the registry flag also deselects the device, while
            // setting it leaves the selection unchanged.
            if (!isRegistryDefined)
                IsDeviceSelected = false;

            NotifyOfPropertyChange(() => IsRegistryDefined);
            NotifyOfPropertyChange(() => IsDeviceAvailableToConnect);
        }

        public async Task ConnectToDevice()
        {
            var msg = new NetworkDeviceSelectedChangedMessage
            {
                DeviceSerialNumber = SerialNumber,
            };

            // This method only publishes the serial number; the actual connection is left to
            // whoever handles NetworkDeviceSelectedChangedMessage.
            await _eventAggregator.PublishOnUIThreadAsync(msg);
        }

        public override void UpdateIsDeviceSelect(bool isSelected)
        {
            // Selection is refused unless the device is connected over the Ethernet SDK, but
            // deselection always reaches the base.
            if (isSelected && !IsDeviceConnect)
                return;

            base.UpdateIsDeviceSelect(isSelected);
        }

        /// <summary>
        /// Only devices with a manually entered IP address can be deleted.
        /// </summary>
        public bool CanDelete => _device.IsManualIpAddress;

        public async Task Delete()
        {
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationHostAdapter.Delete(Device), 15 * 1000))
                {
                    _logger.Error("An error occurred removing the device.");
                    _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkDevicesManagement_ErrorOnRemovingNetworkDevice,
                        PromptCategory.Error));
                    return;
                }

                // After a successful delete, a selected or SDK-connected device publishes no
                // deleted message. The method just waits five seconds with the busy indicator
                // still shown and then returns.
                if (IsDeviceSelected || IsDeviceConnect)
                {
                    await Task.Delay(5 * 1000);
                    return;
                }

                // Otherwise the row announces its own removal by passing itself in
                // NetworkDeviceDeletedMessage.
                var msg = new NetworkDeviceDeletedMessage(this);
                await _eventAggregator.PublishOnUIThreadAsync(msg);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred removing the device.");
                _promptManager.ShowPrompt(new Prompt(string.Format(Properties.Resources.MessageBox_NetworkDevicesManagement_ErrorOnRemovingNetworkDevice),
                    PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }
    }
}
