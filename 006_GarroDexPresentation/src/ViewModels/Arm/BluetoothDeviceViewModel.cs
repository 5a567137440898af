/*
 * Presents one Bluetooth device, either live or saved, and edits its entry in the saved Bluetooth
 * connection list. The connection type passed at construction drives the connected flags, and
 * those flags decide whether the device may be selected. Removing the configuration and changing
 * the registry flag follow the same pattern under the busy indicator: read the saved list, change
 * it, write it back, each step limited to 15 seconds. Failures show an error prompt.
 * ConnectToDevice only publishes the device's serial number for other handlers to act on.
 */
using Autofac;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class BluetoothDeviceViewModel : NetworkBaseDeviceViewModel
    {
        #region Properties & Attributes


        private readonly INetworkConfigurationManager _networkConfigurationManager;
        /// <summary>
        /// Null means the device is not connected; otherwise it holds the type it is connected
        /// over.
        /// </summary>
        private readonly GarroDexConnectionType? _isConnectedOver;
        private INetworkConfigurationBluetoothDevice _device;

        private readonly ILogger _logger;
        #endregion
        

        #region Constructor

        public BluetoothDeviceViewModel(INetworkConfigurationBluetoothDevice device,
            IEventAggregator eventAggregator,
            INetworkConfigurationManager networkConfigurationManager,
            IBusyIndicatorService busyIndicatorService,
            IPromptManager promptManager,
            GarroDexConnectionType? isConnectedOver = null) : base(eventAggregator, busyIndicatorService, promptManager)
        {
            _networkConfigurationManager = networkConfigurationManager;
            _logger = Log.ForContext(typeof(BluetoothDeviceViewModel));
            _isConnectedOver = isConnectedOver;
            Device = device;
        }

        #endregion

        #region public methods

        public INetworkConfigurationBluetoothDevice Device
        {
            get => _device;
            private set
            {
                _device = value;
                OnPropertyChanged("");
            }
        }

        public override int ConnectionId => _device.ConnectionId;

        /// <summary>
        /// Saved configurations without a serial number still get a label built from their COM
        /// port. This label is also what ConnectToDevice publishes.
        /// </summary>
        public override string SerialNumber =>
            string.IsNullOrEmpty(_device.SerialNumber)
                ? string.Format(Resources.UnknownDeviceSerialNumber, _device.COMPort)
                : _device.SerialNumber;

        public string ComPort => _device.COMPort;

        public string Version => string.Empty;

        public override bool IsRegistryDefined => _device.IsRegistryDefined;

        /// <summary>
        /// Both this flag and the next are false when no connection type was given. Exactly one of
        /// them is true otherwise.
        /// </summary>
        public bool IsDeviceConnect => _isConnectedOver != null && _isConnectedOver == GarroDexConnectionType.Bluetooth;

        public bool IsDeviceConnectedOverDistinctType => _isConnectedOver != null && _isConnectedOver != GarroDexConnectionType.Bluetooth;

        /// <summary>
        /// The device can be connected only when it is attached over Bluetooth and its registry
        /// flag is set.
        /// </summary>
        public bool IsDeviceAvailableToConnect => IsDeviceConnect && IsRegistryDefined;

        public async Task<bool> RemoveComPortConfig()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information($"Remove COM Port Configuration {ComPort}");

                var getConfigsList = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.GetSavedBluetoothConnections().ToList(), 15 * 1000);

                // Entries are matched by COM port, and only the first match is removed. Any other
                // entries with the same port stay in the saved list.
                var configItem = getConfigsList.FirstOrDefault(x => x.COMPort.Equals(ComPort));

                if (configItem != null)
                {
                    getConfigsList.Remove(configItem);

                    // A successful write publishes a refresh message so the device list is
                    // rebuilt. A missing entry or a write that returns false falls through to the
                    // error prompt below.
                    if (await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.SetSavedBluetoothConnections(getConfigsList.ToArray()), 15 * 1000))
                    {
                        await _eventAggregator.PublishOnUIThreadAsync(new NetworkRefreshDevicesMessage());
                        return true;
                    }
                }

                _logger.Error($"An error occurred while deleting {ComPort} configuration.");
                _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_BluetoothDevicesManagement_ErrorOnDeleteComPortConfig, ComPort), PromptCategory.Error));
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"An error occurred while deleting {ComPort} configuration.");
                _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_BluetoothDevicesManagement_ErrorOnDeleteComPortConfig, ComPort), PromptCategory.Error));
                return false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public async Task UpdateIsRegistryDefined(bool isRegistryDefined)
        {
            // Nothing is written when the flag already has the requested value.
            if (Device.IsRegistryDefined == isRegistryDefined)
            {
                return;
            }

            // The flag must be set before the write, because this same Device object is put into
            // the saved list below.
            Device.IsRegistryDefined = isRegistryDefined;

            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information($"Update Is Registry Defined {isRegistryDefined}");

                var getConfigsList = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.GetSavedBluetoothConnections().ToList(), 15 * 1000);

                // All entries for this COM port are replaced by this device. For example, two
                // saved COM4 entries become the single current one.
                getConfigsList.RemoveAll(x => x.COMPort.Equals(Device.COMPort));
                getConfigsList.Add(Device);

                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.SetSavedBluetoothConnections(getConfigsList.ToArray()), 15 * 1000))
                {
                    // The write failed, so the flag is restored to its old value and the UI is
                    // told about both dependent properties.
                    Device.IsRegistryDefined = !isRegistryDefined;
                    NotifyOfPropertyChange(() => IsRegistryDefined);
                    NotifyOfPropertyChange(() => IsDeviceAvailableToConnect);

                    _logger.Error("An error occurred while updating device state.");
                    _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkDevicesManagement_ErrorOnUpdateDeviceState, PromptCategory.Error));
                    return;
                }
                else
                {
                    // After a successful write, the busy indicator stays up for another 5 seconds
                    // before the property notifications run.
                    await Task.Delay(5000);
                }

            }
            catch (TimeoutException ex)
            {
                Device.IsRegistryDefined = !isRegistryDefined;
                NotifyOfPropertyChange(() => IsRegistryDefined);
                NotifyOfPropertyChange(() => IsDeviceAvailableToConnect);

                _logger.Error(ex, "An error occurred while updating device state.");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkDevicesManagement_ErrorOnUpdateDeviceState, PromptCategory.Error));
                return;
            }
            catch (Exception ex)
            {
                // Other exceptions are not logged. The prompt shows the exception's own message.
                Device.IsRegistryDefined = !isRegistryDefined;
                NotifyOfPropertyChange(() => IsRegistryDefined);
                NotifyOfPropertyChange(() => IsDeviceAvailableToConnect);

                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();

            }

            // Only reached on success. Clearing the registry flag also deselects the device.
            if (!isRegistryDefined)
            {
                IsDeviceSelected = false;
            }

            NotifyOfPropertyChange(() => IsRegistryDefined);
            NotifyOfPropertyChange(() => IsDeviceAvailableToConnect);

        }


        public override void UpdateIsDeviceSelect(bool isSelected)
        {
            // A request to select is ignored unless the device is connected over Bluetooth. A
            // request to deselect is always passed on.
            if (isSelected && !IsDeviceConnect)
            {
               return;
            }
            
            base.UpdateIsDeviceSelect(isSelected);
        }

        public async Task ConnectToDevice()
        {
            // The serial number may be the COM-port-based fallback label when the device has no
            // serial.
            var message = new NetworkDeviceSelectedChangedMessage()
            {
                DeviceSerialNumber = SerialNumber,
            };

            await _eventAggregator.PublishOnUIThreadAsync(message);
        }

     

        #endregion
    }
}
