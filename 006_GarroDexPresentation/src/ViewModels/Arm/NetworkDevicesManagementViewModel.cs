/*
 * Drives a dialog that lists host network adapters and the devices reachable through the chosen
 * one, and lets the user select, configure or add devices. Loading connects to the ATL service,
 * rebuilds the adapter list (USB and Bluetooth first, then each Ethernet or Wi-Fi adapter that is
 * up), picks an adapter and fills Devices from it. Device rows talk back through event-aggregator
 * messages, and device manager connect and disconnect events trigger a device refresh. All
 * refreshes share a one-slot semaphore, and the last selected serial number is kept in a field so
 * selection marks survive each rebuild of Devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core;
using GarroDex.Presentation.Core.Collections;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;
using EventArgs = System.EventArgs;
using ILogger = Serilog.ILogger;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class NetworkDevicesManagementViewModel :
        DialogViewModelBase,
        IHandle<NetworkDeviceSelectedChangedMessage>,
        IHandle<NetworkDeviceExecuteConfigurationMessage>,
        IHandle<NetworkRefreshDevicesMessage>,
        IHandle<NetworkDeviceDeletedMessage>
    {
        #region Private Members

        /// <summary>
        /// Serial of the device last selected successfully; it is reapplied as the selected mark
        /// whenever Devices is rebuilt, and cleared when another device replaces it.
        /// </summary>
        private string _selectedDeviceSerialNumber;
        private RangeObservableCollection<INetworkDevice> _devices;
        private readonly INetworkConfigurationManager _networkConfigurationManager;
        private readonly IAtlServiceManager _atlServiceManager;
        private readonly IDeviceManager _deviceManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IPromptManager _promptManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigationService _navigationService;
        private readonly IViewModelsFactory _viewModelsFactory;
        private readonly IWindowManagerAsync _windowManager;
        private readonly ILogger _logger;
        private List<INetworkAdapter> _adapters;
        /// <summary>
        /// Lets only one RefreshAllDevices run at a time, because messages, device events and user
        /// actions can each start a refresh while another is still awaiting.
        /// </summary>
        private readonly SemaphoreSlim _devicesRefreshLockAsync = new SemaphoreSlim(1);
        private INetworkAdapter _selectedAdapter;
        /// <summary>
        /// The USB and Bluetooth adapters are created once here and reused on every adapter
        /// refresh, so a selection of either one stays valid across refreshes.
        /// </summary>
        private readonly INetworkAdapter _usbAdapter;
        private readonly INetworkAdapter _bluetoothAdapter;

        #endregion

        #region Ctor

        public NetworkDevicesManagementViewModel(
            IDeviceManager deviceManager,
            IAtlServiceManager atlServiceManager,
            INetworkConfigurationManager networkConfigurationManager,
            IBusyIndicatorService busyIndicatorService,
            IPromptManager promptManager,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IViewModelsFactory viewModelsFactory,
            IWindowManagerAsync windowManager)
        {
            _busyIndicatorService = busyIndicatorService;
            _promptManager = promptManager;
            _eventAggregator = eventAggregator;
            _navigationService = navigationService;
            _viewModelsFactory = viewModelsFactory;
            _windowManager = windowManager;

            _networkConfigurationManager = networkConfigurationManager;
            _atlServiceManager = atlServiceManager;
            _deviceManager = deviceManager;
            _logger = Log.ForContext(GetType());

            Title = Resources.NetworkDevicesManagementTitle;
            Devices = new RangeObservableCollection<INetworkDevice>();
            Adapters = new List<INetworkAdapter>();

            // inject acquisition adapters
            _usbAdapter = _viewModelsFactory.GetInstance<UsbAdapterViewModel, INetworkAdapter>();
            _bluetoothAdapter = _viewModelsFactory.GetInstance<BluetoothAdapterViewModel, INetworkAdapter>();

            CloseCommand = new RelayCommand(OnClose);
        }

        #endregion

        #region Properties

        public RangeObservableCollection<INetworkDevice> Devices
        {
            get => _devices;
            private set
            {
                _devices = value;
                NotifyOfPropertyChange(nameof(Devices));
            }
        }

        public List<INetworkAdapter> Adapters
        {
            get => _adapters;
            private set
            {
                _adapters = value;
                NotifyOfPropertyChange(() => Adapters);
            }
        }

        public INetworkAdapter SelectedAdapter
        {
            get => _selectedAdapter;
            set
            {
                _selectedAdapter = value;
                NotifyOfPropertyChange(() => SelectedAdapter);
            }
        }

        public RelayCommand CloseCommand { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The ATL connection is awaited before any adapter or device query. Exceptions from the
        /// connection call are not caught here and reach the caller, but the busy indicator is
        /// still hidden.
        /// </summary>
        public virtual async Task LoadConfigurations()
        {
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information("Load NetworkDevicesManagement");

                await _atlServiceManager.ConnectToDeviceManagerAsync();
                await RefreshAllData();
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public async void Handle(NetworkDeviceSelectedChangedMessage message)
        {
            // connect to selected device;
            await TryToSelectDevice(message.DeviceSerialNumber);
        }

        /// <summary>
        /// Only USB device rows can be configured; a message whose ConnectionId matches no row, or
        /// a row of another type, is ignored. If the configuration view model fails to load the
        /// device's settings, no navigation happens.
        /// </summary>
        public async void Handle(NetworkDeviceExecuteConfigurationMessage message)
        {
            // Get Device to configure
            if (Devices.FirstOrDefault(x => x.ConnectionId == message.ConnectionId) is UsbDeviceViewModel viewModel)
            {
                INetworkConfiguration networkConfigurationViewModel = _viewModelsFactory.GetInstance<
                    NetworkConfigurationViewModel, INetworkConfiguration>();

                if (!await networkConfigurationViewModel.LoadConfigurations(viewModel.Device))
                {
                    return;
                }

                _navigationService.NavigateTo(networkConfigurationViewModel);
            }
        }

        public async void Handle(NetworkRefreshDevicesMessage message)
        {
            await RefreshAllDevices();
        }

        /// <summary>
        /// Adapters are refreshed first because device loading reads SelectedAdapter, which
        /// RefreshAdapters may replace.
        /// </summary>
        public async Task RefreshAllData()
        {
            await RefreshAdapters();
            await RefreshAllDevices();
        }

        public async Task RefreshAllDevices()
        {
            await _devicesRefreshLockAsync.WaitAsync();
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                // Devices is cleared before the adapter check, so with no adapter selected the
                // list ends up empty rather than showing stale rows. The early return still runs
                // the finally block, which releases the semaphore.
                Devices.Clear();

                if (SelectedAdapter == null)
                    return;
                var devices = (await SelectedAdapter.GetDevicesList()).ToList();

                // Marks the previously selected device in the new list, since freshly fetched rows
                // start unselected.
                foreach (var device in devices.Where(x => x.SerialNumber.Equals(_selectedDeviceSerialNumber)))
                    device.UpdateIsDeviceSelect(true);

                OrderDevices(devices);
            }
            catch (Exception e)
            {
                // A failure while fetching leaves Devices empty and shows the exception message;
                // the semaphore and busy indicator are still released.
                _promptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
                _devicesRefreshLockAsync.Release();
            }
        }

        /// <summary>
        /// Shows an IP address dialog whose validator rejects any address already used by an
        /// Ethernet device in the current list. If the dialog is cancelled, nothing is added;
        /// otherwise the address goes to the selected adapter and the device list is reloaded to
        /// show it.
        /// </summary>
        public async Task AddEthernetDevice()
        {
            if (!CanAddEthernetDevice)
            {
                return;
            }

            IIpAddressDialog popupViewModel = _viewModelsFactory.GetInstance<IpAddressDialogViewModel, IIpAddressDialog>();
            popupViewModel.DisplayName = Resources.DevicesManagement_DialogTitleDeviceIpAddress;
            popupViewModel.IsValidIpAddress = ipAddress =>
            {
                if (Devices.OfType<INetworkEthernetDevice>().Any(x => x.IpAddress.Equals(ipAddress)))
                {
                    return (false, Resources.MessageBox_DevicesManagement_ValidationErrorDeviceWithSameIPAddressAlreadyExists);
                }

                return (true, string.Empty);
            };
            await _windowManager.ShowDialogAsync(popupViewModel);

            if (!popupViewModel.Result)
            {
                return;
            }

            var selectableNetworkAdapter = (ISelectableNetworkAdapter)SelectedAdapter;

            await selectableNetworkAdapter.AddEthernetDevice(popupViewModel.IpAddress);
            await RefreshAllDevices();
        }

        /// <summary>
        /// True only when the selected adapter is a selectable (Ethernet or Wi-Fi style) adapter
        /// that itself allows adding Ethernet devices; it is false for the USB and Bluetooth
        /// adapters unless they implement that interface.
        /// </summary>
        public bool CanAddEthernetDevice => SelectedAdapter is ISelectableNetworkAdapter selectableNetworkAdapter && selectableNetworkAdapter.CanAddEthernetDevice;

        public async Task RefreshAdapters()
        {
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information("Refresh Adapters List");

                // Get adapters list
                INetworkConfigurationHostAdapter[] adapters = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(
                    () => _networkConfigurationManager.GetHostAdapterList(), 15000);

                var networkAdapters = new List<INetworkAdapter>
                {
                    _usbAdapter,
                    _bluetoothAdapter
                };

                // Only adapters whose status is Up are listed. Ethernet and GigabitEthernet
                // adapters both get an Ethernet view model, wireless ones get a Wi-Fi view model,
                // and any other interface type is skipped.
                foreach (INetworkConfigurationHostAdapter nConfigAdapter in adapters.Where(x => x.OperationalStatus == OperationalStatus.Up))
                {
                    switch (nConfigAdapter.NetworkInterfaceType)
                    {
                        case VelnonorNetworkInterfaceType.Ethernet:
                        case VelnonorNetworkInterfaceType.GigabitEthernet:
                            ISelectableNetworkAdapter ethernetAdapter = _viewModelsFactory.GetInstance<EthernetAdapterViewModel, ISelectableNetworkAdapter>();
                            ethernetAdapter.Adapter = nConfigAdapter;
                            networkAdapters.Add(ethernetAdapter);
                            break;
                        case VelnonorNetworkInterfaceType.Wireless80211:
                            ISelectableNetworkAdapter wifiAdapter = _viewModelsFactory.GetInstance<WifiAdapterViewModel, ISelectableNetworkAdapter>();
                            wifiAdapter.Adapter = nConfigAdapter;
                            networkAdapters.Add(wifiAdapter);
                            break;
                    }
                }

                Adapters = networkAdapters;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while loading adapters.");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_DevicesManagement_ErrorLoadingAdapters,
                    PromptCategory.Error));
                // On failure, the method returns before the selection step, so Adapters and
                // SelectedAdapter keep their previous values.
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            // Select First Adapter if null or not contains current adapter
            if (SelectedAdapter == null || !Adapters.Contains(SelectedAdapter))
                SelectedAdapter = Adapters[0];
            else
                SelectedAdapter = Adapters.FirstOrDefault(x => Equals(x, SelectedAdapter)) ?? Adapters[0];
        }

        /// <summary>
        /// Ignores null and re-selection of the current adapter, so no extra refresh runs.
        /// CanAddEthernetDevice is raised after the refresh because its value depends on the new
        /// adapter.
        /// </summary>
        public async Task SelectedAdapterChanged(INetworkAdapter adapter)
        {
            if (adapter == null || SelectedAdapter.Equals(adapter))
                return;
            _logger.Information($"Selected Adapter: {adapter.GetType()}");
            // update selected Adapter
            SelectedAdapter = adapter;

            await RefreshAllDevices();
            NotifyOfPropertyChange(nameof(CanAddEthernetDevice));
        }

        /// <summary>
        /// An empty serial returns false at once, without showing the busy indicator. If a
        /// different device is already loaded, it is unselected first and all rows lose their
        /// selected mark; reselecting the loaded serial skips that step.
        /// </summary>
        public virtual async Task<bool> TryToSelectDevice(string deviceSerialNumber, bool showErrorMsgs = true)
        {
            if (string.IsNullOrEmpty(deviceSerialNumber))
                return false;

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                if (_deviceManager.HasDeviceLoaded)
                {
                    if (!_deviceManager.DeviceSerialNumber.Equals(deviceSerialNumber))
                    {
                        await _deviceManager.UnselectCurrentDeviceAsync();
                        _selectedDeviceSerialNumber = null;

                        // Not same device or no selected
                        foreach (INetworkDevice device in Devices)
                            device.UpdateIsDeviceSelect(false);
                    }
                }

                // A false result or an exception returns false. Error prompts appear only when
                // showErrorMsgs is true, and a failure leaves _selectedDeviceSerialNumber
                // unchanged.
                if (!await _deviceManager.SelectDevice(deviceSerialNumber))
                {
                    if (showErrorMsgs)
                    {
                        _logger.Error("Error connecting to device " + deviceSerialNumber + ".");
                        _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_OperationConnectToDevice_Failed, deviceSerialNumber),
                            PromptCategory.Error, PromptInputType.Ok, true));
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                if (showErrorMsgs)
                {
                    _promptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error, PromptInputType.Ok, true));
                }

                return false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            _selectedDeviceSerialNumber = deviceSerialNumber;

            foreach (INetworkDevice device in Devices.Where(x => x.SerialNumber.Equals(deviceSerialNumber)))
                device.UpdateIsDeviceSelect(true);

            // A copy of Devices is passed so the ordering query reads a snapshot rather than the
            // collection it refills. For example, rows B2 (selected), A1 and a Bluetooth port
            // selector C3 end up ordered C3, B2, A1.
            OrderDevices(new List<INetworkDevice>(Devices));

            return true;
        }

        #endregion

        #region Privates Methods

        /// <summary>
        /// Device manager events are hooked once at initialization and unhooked only when the
        /// dialog closes, while the aggregator subscription follows each activation and
        /// deactivation.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            _deviceManager.DeviceConnected += OnDeviceConnected;
            _deviceManager.DeviceDisconnected += OnDeviceDisconnected;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            _eventAggregator.Subscribe(this);
        }

        protected override void OnDeactivate(bool closed)
        {
            _eventAggregator.Unsubscribe(this);
            if (closed)
            {
                _deviceManager.DeviceConnected -= OnDeviceConnected;
                _deviceManager.DeviceDisconnected -= OnDeviceDisconnected;
            }

            base.OnDeactivate(closed);
        }

        private async void OnDeviceDisconnected(object sender, EventArgs<string> eventArgs)
        {
            await RefreshAllDevices();
        }

        private async void OnDeviceConnected(object sender, EventArgs<string> eventArgs)
        {
            await RefreshAllDevices();
        }

        private void OnClose()
        {
            TryClose();
        }

        /// <summary>
        /// Bluetooth port selectors sort first, then selected devices, then ascending serial
        /// number; sorting descending puts true values before false ones.
        /// </summary>
        private void OrderDevices(IEnumerable<INetworkDevice> devices)
        {
            Devices.ClearAndAddRange(devices.OrderByDescending(x => x is IBluetoothPortSelector)
                .ThenByDescending(x => x.IsDeviceSelected)
                .ThenBy(x => x.SerialNumber));
        }

        /// <summary>
        /// Removes the deleted row directly without re-querying the adapter.
        /// </summary>
        public void Handle(NetworkDeviceDeletedMessage message)
        {
            Devices.Remove(message.NetworkEthernetDevice);
        }

        #endregion
    }
}
