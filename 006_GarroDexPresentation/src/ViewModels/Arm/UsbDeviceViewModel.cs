/*
 * Device-row view model that wraps one USB device record and exposes its fields for display.
 * Actions publish aggregator messages on the UI thread: ConnectToDevice sends the serial number to
 * request selection, and ConfigureDevice sends the connection id, which
 * NetworkDevicesManagementViewModel uses to open the configuration view.
 */
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Services;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class UsbDeviceViewModel : NetworkBaseDeviceViewModel
    {
        private INetworkConfigurationUsbDevice _device;

        public UsbDeviceViewModel(INetworkConfigurationUsbDevice device, IEventAggregator eventAggregator, IBusyIndicatorService busyIndicatorService, IPromptManager promptManager) : base(eventAggregator, busyIndicatorService, promptManager)
        {
            Device = device;
        }

        public INetworkConfigurationUsbDevice Device
        {
            get => _device;
            private set
            {
                _device = value;
                // An empty property name notifies listeners that every property changed, since all
                // the displayed values come from the new record.
                OnPropertyChanged("");
            }
        }

        public override int ConnectionId => _device.ConnectionId;
        public string Description => _device.Description;

        public string FirmwareVersion => _device.FirmwareVersion;

        public override string SerialNumber => _device.SerialNumber;

        /// <summary>
        /// USB devices always report as registry-defined.
        /// </summary>
        public override bool IsRegistryDefined => true;

        /// <summary>
        /// Network configuration is offered only for these five PlatinumGigE arm models; every
        /// other model returns false.
        /// </summary>
        public bool IsNetworkConfigurationAvailable =>
            _device.ArmModel == GarroDexModel.PlatinumGigE ||
            _device.ArmModel == GarroDexModel.PlatinumGigE40 ||
            _device.ArmModel == GarroDexModel.PlatinumGigE70 ||
            _device.ArmModel == GarroDexModel.PlatinumGigE35 ||
            _device.ArmModel == GarroDexModel.PlatinumGigE25;

        public async Task ConnectToDevice()
        {
            NetworkDeviceSelectedChangedMessage message = new NetworkDeviceSelectedChangedMessage
            {
                DeviceSerialNumber = SerialNumber
            };
            await _eventAggregator.PublishOnUIThreadAsync(message);
        }

        public async Task ConfigureDevice()
        {
            NetworkDeviceExecuteConfigurationMessage message = new NetworkDeviceExecuteConfigurationMessage
            {
                ConnectionId = ConnectionId,
            };
            await _eventAggregator.PublishOnUIThreadAsync(message);
        }
    }
}
