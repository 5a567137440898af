/*
 * Backs the device tools screen. It follows the device manager's selection and connection events
 * to keep a selected serial number and flags for which tools the device offers. Each Open method
 * builds a tool view model through the factory, hands it the selected serial, navigates to it and
 * turns any exception into an error prompt, with the busy indicator shown throughout.
 * LoadConfigurations activates a child network-devices view model and asks it to select a serial.
 * If that selection fails, the serial is kept and retried when the device manager reports that
 * device as connected. Event handlers are attached in OnInitialize and detached only when the
 * screen is closed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GarroDex.Interfaces;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.ViewModels.Probe;
using GarroDex.Presentation.Views;
using GarroDex.Presentation.Views.Arm;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Arm
{
    [View(typeof(DeviceToolsHeaderView), Context = "Header")]
    public class DeviceToolsViewModel : ConductorViewModel
    {
        /// <summary>
        /// Source of selection, connection type, device type and hardware-support flags; its events
        /// drive every state change in this class.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IViewModelsFactory _viewModelFactory;
        private readonly INavigationService _navigationService;
        private bool _isDeviceConnected;
        private bool _isNetworkOptionSupported;
        private bool _isTiltOptionSupported;
        private bool _isLevelOptionSupported;
        private bool _canConnectToOtherDevice;
        private bool _areProbesOptionsAvailable;
        private string _selectedDevice;
        /// <summary>
        /// Created anew by each LoadDevicesManagementViewModel call and reused by the connection
        /// handler to retry a pending selection.
        /// </summary>
        private NetworkDevicesManagementViewModel _devicesManagementViewModel;
        /// <summary>
        /// Serial number whose selection failed during loading; null or non-matching means no retry
        /// is pending, and it is cleared once a retry succeeds.
        /// </summary>
        private string _retryDeviceSerialNumber;

        public DeviceToolsViewModel(IDeviceManager deviceManager, IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService, IViewModelsFactory viewModelFactory, INavigationService navigationService)
        {
            _deviceManager = deviceManager;
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _viewModelFactory = viewModelFactory;
            _navigationService = navigationService;

            // The screen starts with no device selected and with probe options and switching
            // devices turned off until events or callers change them.
            Title = Resources.DeviceToolsTitle;
            AreProbesOptionsAvailable = false;
            CanConnectToOtherDevice = false;

            SelectedDevice = null;
        }

        /// <summary>
        /// Set true by SelectDevice and false by the unselect and connection-lost handlers;
        /// notifies only on a real change.
        /// </summary>
        public bool IsDeviceConnected
        {
            get { return _isDeviceConnected; }

            set
            {
                if (value == _isDeviceConnected) return;

                _isDeviceConnected = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Unlike the public flags, this private setter raises a change notification on every
        /// assignment, even when the value is the same.
        /// </summary>
        public bool IsNetworkOptionSupported
        {
            get { return _isNetworkOptionSupported; }

            private set
            {
                _isNetworkOptionSupported = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsTiltOptionSupported
        {
            get { return _isTiltOptionSupported; }

            private set
            {
                _isTiltOptionSupported = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsLevelOptionSupported
        {
            get { return _isLevelOptionSupported; }

            private set
            {
                _isLevelOptionSupported = value;
                NotifyOfPropertyChange();
            }
        }

        public bool AreProbesOptionsAvailable
        {
            get { return _areProbesOptionsAvailable; }

            set
            {
                if (value == _areProbesOptionsAvailable) return;

                _areProbesOptionsAvailable = value;
                NotifyOfPropertyChange();
            }
        }

        public bool CanConnectToOtherDevice
        {
            get { return _canConnectToOtherDevice; }

            set
            {
                if (value == _canConnectToOtherDevice) return;

                _canConnectToOtherDevice = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Serial number of the device the tools act on; null while no device is selected, and
        /// passed as is to every tool view model.
        /// </summary>
        public string SelectedDevice
        {
            get => _selectedDevice;

            set
            {
                _selectedDevice = value;
                NotifyOfPropertyChange(() => SelectedDevice);
            }
        }

        /// <summary>
        /// The optional serial is forwarded to the child view model, which decides whether a device
        /// matching it can be selected.
        /// </summary>
        public async Task LoadConfigurations(string deviceSerialNumber = "")
        {
            Log.ForContext<DeviceToolsViewModel>().Information("Load DeviceTools");

            await LoadDevicesManagementViewModel(deviceSerialNumber);
        }

        /// <summary>
        /// Every tool-opening method follows this shape: the busy indicator is hidden in finally,
        /// so it clears even when the factory, the load or navigation throws, and a thrown
        /// exception shows its message as an error prompt and skips navigation.
        /// </summary>
        public void OpenProbesManagement()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var viewModel = _viewModelFactory.GetInstance<ProbeManagementViewModel>();

                // The false flag tells the target not to select the device itself; it works on the
                // device already selected here.
                viewModel.LoadConfigurations(SelectedDevice, false);
                _navigationService.NavigateTo(viewModel);
            }
            catch (Exception expectedException)
            {
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public void OpenDiagnostic()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var viewModel = _viewModelFactory.GetInstance<DiagnosticsViewModel>();

                viewModel.LoadConfigurations(SelectedDevice, false);
                _navigationService.NavigateTo(viewModel);
            }
            catch (Exception expectedException)
            {
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public void OpenDiagnosticTilt()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var viewModel = _viewModelFactory.GetInstance<DiagnosticTiltViewModel>();

                viewModel.StartReadingData(SelectedDevice, false);
                _navigationService.NavigateTo(viewModel);
            }
            catch (Exception expectedException)
            {
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public void OpenDiagnosticLevel()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var viewModel = _viewModelFactory.GetInstance<DiagnosticLevelViewModel>();

                viewModel.StartReadingData(SelectedDevice, false);
                _navigationService.NavigateTo(viewModel);
            }
            catch (Exception expectedException)
            {
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public void OpenBaseDeflection()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var viewModel = _viewModelFactory.GetInstance<DiagnosticBaseDeflectionViewModel>();

                // StartReadingData is not awaited here, so navigation and hiding the busy
                // indicator happen at once while the target starts its own reading, shows its own
                // busy indicator and reports its own start errors.
                viewModel.StartReadingData(SelectedDevice, false);
                _navigationService.NavigateTo(viewModel);
            }
            catch (Exception expectedException)
            {
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public void OpenTemperatureStability()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var viewModel = _viewModelFactory.GetInstance<DiagnosticTemperatureStabilityGraphViewModel>();

                viewModel.StartReadingData(SelectedDevice, false);
                _navigationService.NavigateTo(viewModel);
            }
            catch (Exception expectedException)
            {
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public void OpenTemperatureGraph()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var viewModel = _viewModelFactory.GetInstance<DiagnosticTemperatureGraphViewModel>();

                viewModel.StartReadingData(SelectedDevice, false);
                _navigationService.NavigateTo(viewModel);
            }
            catch (Exception expectedException)
            {
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Unlike the other Open methods this one awaits loading, and returns false when loading
        /// reports failure, when an exception is prompted, and otherwise whatever navigation
        /// returns.
        /// </summary>
        public async Task<bool> OpenNetworkConfiguration()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var viewModel = _viewModelFactory.GetInstance<NetworkConfigurationViewModel, INetworkConfiguration>();

                if (!await viewModel.LoadConfigurations(SelectedDevice))
                {
                    return false;
                }

                // The view model is navigated to as an IDialog, and the navigation result becomes
                // this method's return value.
                return _navigationService.NavigateTo((IDialog)viewModel);
            }
            catch (Exception expectedException)
            {
                // The error prompt here carries an explicit Ok input type, as in
                // LoadDevicesManagementViewModel.
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error, PromptInputType.Ok));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            return false;
        }

        public void OpenHardwareConfiguration()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                var viewModel = _viewModelFactory.GetInstance<HardwareConfigurationViewModel>();

                viewModel.LoadConfigurations(SelectedDevice, false);
                _navigationService.NavigateTo(viewModel);
            }
            catch (Exception expectedException)
            {
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Subscribing on initialize rather than activate keeps the flags current while other
        /// screens are on top.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            _deviceManager.DeviceConnected += OnDeviceManagerDeviceConnected;
            _deviceManager.DeviceSelected += OnDeviceSelected;
            _deviceManager.DeviceUnselected += OnDeviceUnselected;
            _deviceManager.ConnectionToSelectedDeviceLost += OnConnectionToSelectedDeviceLost;
            _deviceManager.ConnectionToSelectedDeviceRestored += OnConnectionToSelectedDeviceRestored;
        }

        /// <summary>
        /// Handlers are detached only when the screen closes; a plain deactivation keeps them
        /// attached so state stays in sync.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                _deviceManager.DeviceConnected -= OnDeviceManagerDeviceConnected;
                _deviceManager.DeviceSelected -= OnDeviceSelected;
                _deviceManager.DeviceUnselected -= OnDeviceUnselected;
                _deviceManager.ConnectionToSelectedDeviceLost -= OnConnectionToSelectedDeviceLost;
                _deviceManager.ConnectionToSelectedDeviceRestored -= OnConnectionToSelectedDeviceRestored;
            }

            base.OnDeactivate(close);
        }

        private void OnDeviceSelected(object sender, EventArgs<string> e)
        {
            SelectDevice(e.Parameter);
        }

        /// <summary>
        /// Recomputes every option flag from the device manager. For example, an EdgeHd reached
        /// over Usb gets the network option, the same model over any other connection does not, and
        /// Edge or any model not listed never does.
        /// </summary>
        private void SelectDevice(string deviceSerialNumber)
        {
            SelectedDevice = deviceSerialNumber;
            IsDeviceConnected = true;

            // Both tilt and level availability are read from the hardware-support flags at the
            // moment of selection.
            IsTiltOptionSupported = _deviceManager.HardwareSupportLevel.HasFlag(HardwareSupportLevel.TiltSensor);
            IsLevelOptionSupported =
                _deviceManager.HardwareSupportLevel.HasFlag(HardwareSupportLevel.TiltSensor);

            switch (_deviceManager.DeviceType)
            {
                case GarroDexModel.Edge:
                    IsNetworkOptionSupported = false;
                    break;
                case GarroDexModel.Edge6Ft:
                case GarroDexModel.Edge8Ft:
                case GarroDexModel.EdgeHd:
                case GarroDexModel.EdgeHd6Ft:
                case GarroDexModel.EdgeHd9Ft:
                    IsNetworkOptionSupported = _deviceManager.ConnectionType == DeviceConnectionType.Usb;
                    break;
                default:
                    IsNetworkOptionSupported = false;
                    break;
            }
        }

        private void OnDeviceUnselected(object sender, EventArgs<string> eventArgs)
        {
            SelectedDevice = null;
            IsDeviceConnected = false;
        }

        /// <summary>
        /// State is cleared before the IsActive check so a screen in the background still reflects
        /// the loss; only the visible screen prompts the user.
        /// </summary>
        private void OnConnectionToSelectedDeviceLost(object sender, EventArgs<string> deviceSerialNumber)
        {
            IsDeviceConnected = false;
            SelectedDevice = null;

            if (!IsActive) return;

            _promptManager.ShowPrompt(new Prompt(
                string.Format(Resources.MessageBox_DeviceDisconnected, deviceSerialNumber.Parameter),
                PromptCategory.Error));
        }

        /// <summary>
        /// Reusing SelectDevice recomputes all option flags for the restored device, then only an
        /// active screen shows the reconnection notice.
        /// </summary>
        private void OnConnectionToSelectedDeviceRestored(object sender, EventArgs<string> e)
        {
            SelectDevice(e.Parameter);

            if (!IsActive) return;

            _promptManager.ShowPrompt(new Prompt(
                string.Format(Resources.MessageBox_DeviceReconnected, e.Parameter),
                PromptCategory.Information));
        }

        /// <summary>
        /// The child is activated before any loading so it is part of the conductor when it starts
        /// working.
        /// </summary>
        private async Task LoadDevicesManagementViewModel(string deviceSerialNumber)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _devicesManagementViewModel =
                    _viewModelFactory.GetInstance<NetworkDevicesManagementViewModel>();

                ActivateItem(_devicesManagementViewModel);

                // The device list is loaded only when switching devices is allowed; the
                // constructor starts this flag false.
                if (CanConnectToOtherDevice)
                {
                    await _devicesManagementViewModel.LoadConfigurations();
                }

                // A failed selection is not an error here: the serial is kept so the
                // device-connected handler can try again.
                if (!await _devicesManagementViewModel.TryToSelectDevice(deviceSerialNumber, false))
                {
                    _retryDeviceSerialNumber = deviceSerialNumber;
                }
            }
            catch (Exception expectedException)
            {
                // Exceptions from creation, activation or selection become an error prompt, and
                // the busy indicator still hides in finally.
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error, PromptInputType.Ok));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Retries a pending selection. The pending serial must equal the newly connected one and
        /// the device manager must have no device loaded. For example, with "A" pending, a
        /// connection from "B" is ignored, and "A" connecting with nothing loaded triggers a retry;
        /// a failed retry leaves "A" pending for the next event.
        /// </summary>
        private async void OnDeviceManagerDeviceConnected(object sender, EventArgs<string> e)
        {
            if (e.Parameter.Equals(_retryDeviceSerialNumber) && !_deviceManager.HasDeviceLoaded)
            {
                if (await _devicesManagementViewModel.TryToSelectDevice(_retryDeviceSerialNumber, false))
                {
                    _retryDeviceSerialNumber = null;
                }
            }
        }
    }
}
