/*
 * Drives the probe management screen for one connected arm. It loads the device's capabilities,
 * lists the arm's probes as item view models and filters them between the user's probes and all
 * probes. It opens editor, clone, new-probe, compensation and log screens through the navigation
 * service. LoadConfigurations must run first: it validates the device, records its serial number,
 * model and compensation flags, attaches device manager events and enables refreshing, and Dispose
 * detaches those events. Activation, aggregator messages, device events, detection and clearing
 * all lead into RefreshProbesList, which rebuilds ProbesList in place so the filtered view made in
 * OnInitialize stays attached to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using Autofac;
using Caliburn.Micro;
using Velnonor.Ux.DataModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Core.Collections;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.HoleCompensation;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.ViewModels.Calibration;
using GarroDex.Presentation.Views.Probe;
using Serilog;
using EventArgs = GarroDex.Presentation.Core.Interfaces.EventArgs<string>;
using INavigationService = GarroDex.Presentation.Services.INavigationService;
using Prompt = GarroDex.Presentation.DataModels.Prompts.Prompt;

namespace GarroDex.Presentation.ViewModels.Probe
{
    /// <summary>
    /// Supplies the header part of the screen through a second view bound with the "Header"
    /// context, in addition to the main dialog view.
    /// </summary>
    [Attributes.View(typeof(ProbeManagementHeaderView), Context = "Header")]
    public class ProbeManagementViewModel
        : DialogViewModelBase,
            IHelpContext,
            IHandle<OpenEditProbeMessage>,
            IHandle<DuplicateProbeMessage>,
            IHandle<ProbeChangedMessage>,
            IHandle<ProbeRemovedMessage>,
            IHandle<OpenCompensationLogMessage>
    {
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IDeviceManager _deviceManager;

        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly IProbesManager _probesManager;
        private readonly IPromptManager _promptManager;
        private readonly IViewModelsFactory _viewModelFactory;

        /// <summary>
        /// A count of one makes RefreshProbesList mutually exclusive. Device events, aggregator
        /// messages and activation can all start a refresh at nearly the same time, and without the
        /// semaphore two refreshes could interleave their clear-and-fill of ProbesList.
        /// </summary>
        private readonly SemaphoreSlim
            _probesRefreshLockAsync = new SemaphoreSlim(1); // allow one thread to refresh probe at a time

        private IProbeManagementProbeItem _activeProbe;
        private string _deviceSerialNumber;

        /// <summary>
        /// Starts as Undefined and is set from the device manager in LoadConfigurations. The
        /// add-probe, plane-compensation and arm tooltip rules read it.
        /// </summary>
        private GarroDexModel _deviceType;
        private bool _isDeviceIProbeCapable;
        private bool _isProbeManagementEnable;
        private ICollectionView _itemsToShow;
        private RangeObservableCollection<IProbeManagementProbeItem> _probesList;
        /// <summary>
        /// Bit flags read from the device during LoadConfigurations. No property notification is
        /// raised when this field is written. The properties that depend on it are re-announced
        /// through the ActiveProbe setter on the refresh that follows.
        /// </summary>
        private ArmCompensationSupport _armCompensationSupport;

        public ProbeManagementViewModel(
            IDeviceManager deviceManager,
            IViewModelsFactory viewModelFactory,
            IPromptManager promptManager,
            INavigationService navigationService,
            IBusyIndicatorService busyIndicatorService,
            IProbesManager probesManager,
            IEventAggregator eventAggregator)
        {
            _deviceManager = deviceManager;
            _probesManager = probesManager;
            _eventAggregator = eventAggregator;

            _viewModelFactory = viewModelFactory;
            _promptManager = promptManager;
            NavigationService = navigationService;
            _busyIndicatorService = busyIndicatorService;
            // The logger is tagged with the runtime type, so entries from a derived view model
            // carry that derived type's name.
            _logger = Log.ForContext(GetType());

            GoBackCommand = new RelayCommand(Close);

            // This single collection instance is what OnInitialize wraps in the default collection
            // view. Later refreshes refill it rather than replace it.
            ProbesList = new RangeObservableCollection<IProbeManagementProbeItem>();
            Title = Resources.ProbeManagementTitle;
            // With Undefined, IsAddNewProbeAvailable is true, because Undefined is none of the
            // five excluded models.
            DeviceType = GarroDexModel.Undefined;
            // The order of these items is relied on: SetMyProbesFilter checks index 0 and
            // SetAllProbesFilter checks index 1. Only the first item starts checked, so
            // OnInitialize runs the "my probes" filter by default.
            BreadCrumbItems = new ObservableCollection<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    Description = Resources.ProbeManagementMyProbesFilter,
                    Command = new RelayCommand(SetMyProbesFilter),
                    IsChecked = true
                },
                new BreadCrumbItem
                {
                    Description = Resources.ProbeManagementAllProbesFilter, Command = new RelayCommand(SetAllProbesFilter)
                }
            };
        }

        public INavigationService NavigationService { get; }

        public string DeviceSerialNumber
        {
            get => _deviceSerialNumber;
            set
            {
                _deviceSerialNumber = value;
                NotifyOfPropertyChange(() => DeviceSerialNumber);
            }
        }

        public GarroDexModel DeviceType
        {
            get => _deviceType;
            // Only IsAddNewProbeAvailable is notified here. The plane-compensation and arm tooltip
            // properties also read DeviceType, but they are re-announced by the ActiveProbe setter
            // on each refresh.
            private set
            {
                _deviceType = value;
                NotifyOfPropertyChange("DeviceType");
                NotifyOfPropertyChange(() => IsAddNewProbeAvailable);
            }
        }

        public IProbeManagementProbeItem ActiveProbe
        {
            get => _activeProbe;
            // Every property derived from the active probe is re-announced here, so the view
            // re-evaluates button availability and tooltips whenever a refresh picks a new active
            // probe or none.
            protected set
            {
                _activeProbe = value;
                NotifyOfPropertyChange(() => ActiveProbe);
                NotifyOfPropertyChange(() => IsActiveProbeAnLlp);
                NotifyOfPropertyChange(() => IsHoleCompensationAvailable);
                NotifyOfPropertyChange(() => IsPlaneCompensationAvailable);
                NotifyOfPropertyChange(() => IsArmCompensationEnabled);
                NotifyOfPropertyChange(() => ArmCompensationToolTip);
                NotifyOfPropertyChange(() => IsSpatEnabled);
                NotifyOfPropertyChange(() => PlaneCompensationToolTip);
            }
        }

        public bool IsActiveProbeAnLlp => ActiveProbe?.ProbeModel is LaserLineProbeBaseModel;

        /// <summary>
        /// A null active probe makes each comparison false, so hole compensation is unavailable
        /// when no probe is active.
        /// </summary>
        public bool IsHoleCompensationAvailable =>
            ActiveProbe?.ProbeModel.Type == ProbeType.HardProbe ||
            ActiveProbe?.ProbeModel.Type == ProbeType.IntelligentProbe ||
            ActiveProbe?.ProbeModel.Type == ProbeType.SmrIntelligentProbe;

        public bool IsPlaneCompensationAvailable
        {
            get
            {
                // The connection type is checked first. USB and Ethernet always allow plane
                // compensation. Bluetooth allows it only for laser line probes V3 to V5. Wi-Fi
                // allows it for five listed device models or for laser line V4 and V5 probes.
                // Example: a Bluetooth connection with a LaserLineV2 active yields false.
                switch (_deviceManager.ConnectionType)
                {
                    case DeviceConnectionType.Usb:
                    case DeviceConnectionType.Ethernet:
                        return true;

                    case DeviceConnectionType.Bluetooth:
                        return ActiveProbe?.ProbeModel.Type == ProbeType.LaserLineV3 ||
                               ActiveProbe?.ProbeModel.Type == ProbeType.LaserLineV4 ||
                               ActiveProbe?.ProbeModel.Type == ProbeType.LaserLineV5;

                    case DeviceConnectionType.Wifi:
                        return DeviceType == GarroDexModel.Platinum ||
                               DeviceType == GarroDexModel.Bronze ||
                               DeviceType == GarroDexModel.VantageS ||
                               DeviceType == GarroDexModel.VantageE ||
                               DeviceType == GarroDexModel.Edge ||
                               ActiveProbe?.ProbeModel.Type == ProbeType.LaserLineV4 ||
                               ActiveProbe?.ProbeModel.Type == ProbeType.LaserLineV5;

                    default:
                        return false;
                }
            }
        }

        public string PlaneCompensationToolTip
        {
            get
            {
                // Picks the tooltip text from the same availability rule. Example: Bluetooth with
                // a LaserLineV2 probe is unavailable and connected over Bluetooth, so the
                // Bluetooth-specific message is returned. An unavailable Wi-Fi case gets the
                // generic not-supported message.
                if (!IsPlaneCompensationAvailable)
                {
                    if (_deviceManager.ConnectionType == DeviceConnectionType.Bluetooth)
                    {
                        return Resources.BtnLlpPlaneCompensationOverBluetoothNotSupportedToolTip;
                    }

                    return Resources.BtnLlpPlaneCompensationNotSupportedToolTip;
                }

                return Resources.BtnLlpPlaneCompensationToolTip;
            }
        }

        /// <summary>
        /// Requires the factory-compensation flag in the device flags. A null active probe still
        /// passes the second test, because null is not equal to TriggerProbe.
        /// </summary>
        public bool IsArmCompensationEnabled =>
            ((_armCompensationSupport & ArmCompensationSupport.FactoryCompensationIsSupported) ==
             ArmCompensationSupport.FactoryCompensationIsSupported) &&
            ActiveProbe?.ProbeModel.Type != ProbeType.TriggerProbe;

        public string ArmCompensationToolTip
        {
            get
            {
                // The plain tooltip is returned if the active probe is a trigger probe, the device
                // is not one of the five listed models, or the second-factory-compensation flag is
                // missing. The firmware-update text appears only when none of these holds.
                // Example: an Edge device with a hard probe active and the flag set gets the
                // firmware-update text.
                if (ActiveProbe?.ProbeModel.Type == ProbeType.TriggerProbe ||
                    (DeviceType != GarroDexModel.Platinum &&
                     DeviceType != GarroDexModel.Bronze &&
                     DeviceType != GarroDexModel.VantageS &&
                     DeviceType != GarroDexModel.VantageE &&
                     DeviceType != GarroDexModel.Edge) ||
                    (_armCompensationSupport & ArmCompensationSupport.SecondFactoryCompensationIsSupported) !=
                    ArmCompensationSupport.SecondFactoryCompensationIsSupported)
                {
                    return Resources.BtnArmCompensationToolTip;
                }

                return Resources.BtnArmCompensationToolTipRequiresFirmwareUpdate;
            }
        }

        public bool IsSpatEnabled =>
            ActiveProbe?.ProbeModel.Type != ProbeType.TriggerProbe;

        /// <summary>
        /// Adding a probe is offered on every model except the five listed. These are the same
        /// models that the Wi-Fi plane-compensation rule and the arm tooltip rule single out.
        /// </summary>
        public bool IsAddNewProbeAvailable =>
            DeviceType != GarroDexModel.Platinum &&
            DeviceType != GarroDexModel.Edge &&
            DeviceType != GarroDexModel.Bronze &&
            DeviceType != GarroDexModel.VantageS &&
            DeviceType != GarroDexModel.VantageE;

        public RangeObservableCollection<IProbeManagementProbeItem> ProbesList
        {
            get => _probesList;
            // Replacing the instance would leave ItemsToShow filtering the old collection, because
            // OnInitialize builds the view over the instance present at that time.
            protected set
            {
                _probesList = value;
                NotifyOfPropertyChange(() => ProbesList);
            }
        }

        public ICollectionView ItemsToShow
        {
            get => _itemsToShow;
            set
            {
                _itemsToShow = value;
                NotifyOfPropertyChange(() => ItemsToShow);
            }
        }

        public ObservableCollection<BreadCrumbItem> BreadCrumbItems { get; set; }

        public bool IsProbeManagementEnable
        {
            get => _isProbeManagementEnable;
            set
            {
                // Assigning the current value again returns early, so no change notification is
                // raised.
                if (value.Equals(_isProbeManagementEnable))
                {
                    return;
                }

                _isProbeManagementEnable = value;
                NotifyOfPropertyChange(() => IsProbeManagementEnable);
            }
        }

        public bool IsDeviceIProbeCapable
        {
            get => _isDeviceIProbeCapable;
            private set
            {
                _isDeviceIProbeCapable = value;
                NotifyOfPropertyChange(() => IsDeviceIProbeCapable);
            }
        }

        public RelayCommand GoBackCommand { get; set; }

        public void Handle(DuplicateProbeMessage message)
        {
            // The sender is cast with "as", so a sender that is not a probe item becomes null.
            // CreateNewProbeModel treats null as "no probe to clone" and opens a new hard probe
            // editor.
            DuplicateProbe(message.Sender as IProbeManagementProbeItem);
        }

        /// <summary>
        /// Handlers of this kind are async void, so the aggregator does not await them. Exceptions
        /// here are not caught locally.
        /// </summary>
        public async void Handle(OpenCompensationLogMessage message)
        {
            // Messages from senders that are not probe items are ignored.
            if (!(message.Sender is IProbeManagementProbeItem probeManagementViewModel))
            {
                return;
            }

            IProbeCompensationLogViewModel probeCompensationViewModel = _viewModelFactory
                .GetInstance<ProbeCompensationLogViewModel, IProbeCompensationLogViewModel>();

            _busyIndicatorService.ShowBusyIndicator();

            // True only when the device's hardware support level has the
            // BeostCompensationReceiveSerialNumber bit set. The value is passed to the log loader
            // together with the device serial number.
            bool serialNumberHasChanged = (_deviceManager.HardwareSupportLevel &
                                           HardwareSupportLevel.BeostCompensationReceiveSerialNumber) ==
                                          HardwareSupportLevel.BeostCompensationReceiveSerialNumber;

            var isRefreshed =
                await probeCompensationViewModel.LoadProbeCompensationLog(probeManagementViewModel.ProbeModel,
                    DeviceSerialNumber, serialNumberHasChanged);

            // The busy indicator is hidden before navigation. The log screen is shown only when
            // loading reported success.
            _busyIndicatorService.HideBusyIndicator();

            if (isRefreshed)
            {
                NavigationService.NavigateTo(probeCompensationViewModel);
            }
        }

        public void Handle(OpenEditProbeMessage message)
        {
            EditProbe(message.Sender as IProbeManagementProbeItem);
        }

        public async void Handle(ProbeChangedMessage message)
        {
            // Probe change and removal both rebuild the whole list, instead of patching single
            // items.
            await RefreshProbesList();
        }

        public async void Handle(ProbeRemovedMessage message)
        {
            await RefreshProbesList();
        }

        public string HelpTopic => "Probes";

        public void SetMyProbesFilter()
        {
            // The filter is reset before the predicate is assigned. The cast assumes every item in
            // the view is an IProbeManagementProbeItem.
            ItemsToShow.Filter = null;
            ItemsToShow.Filter = item => ((IProbeManagementProbeItem)item).IsMyProbe;
            BreadCrumbItems[0].IsChecked = true;
        }

        public void SetAllProbesFilter()
        {
            // A null filter shows every probe. Only the "all probes" crumb is set as checked here.
            ItemsToShow.Filter = null;
            BreadCrumbItems[1].IsChecked = true;
        }

        public async void AddNewProbe()
        {
            await CreateNewProbeModel();
        }

        /// <summary>
        /// Whether a probe was detected or the list cleared on the arm from this screen.
        /// </summary>
        public bool ProbesListChanged { get; private set; }

        public async Task RefreshProbesList()
        {
            // Returns without taking the lock while management is disabled, either before
            // LoadConfigurations or after the device connection was lost.
            if (!IsProbeManagementEnable)
            {
                return;
            }

            // ConfigureAwait(true) resumes on the captured UI context, which the collection and
            // property updates below need.
            await _probesRefreshLockAsync.WaitAsync().ConfigureAwait(true);

            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Refresh Probes List");

                IEnumerable<ProbeBaseModel> probesData = await _probesManager.GetProbeList();

                // Builds fresh item view models for every probe on each refresh. The old items are
                // simply dropped by the clear below.
                IEnumerable<IProbeManagementProbeItem> probManagementItems = CreateProbeManagementItems(probesData);

                // Clears and refills the same collection, so the filtered view over it stays
                // valid.
                ProbesList.ClearAndAddRange(probManagementItems);

                // Picks the first probe the device marks as active, or null when none is. Either
                // way, the setter re-announces every dependent property.
                ActiveProbe = ProbesList.FirstOrDefault(x => x.ProbeModel.IsProbeActive);

                // When no item belongs to the user, the view switches to all probes so the screen
                // does not show an empty list.
                if (!ProbesList.Any(x => x.IsMyProbe))
                {
                    SetAllProbesFilter();
                }
            }
            catch (Exception exception)
            {
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            // Released after the catch and finally blocks, which lets the next waiting refresh
            // start.
            _probesRefreshLockAsync.Release();
        }

        /// <summary>
        /// Returns true after a successful setup. On any failure it shows an error prompt and
        /// returns false, and in that case no events are attached and refreshing stays disabled.
        /// </summary>
        public virtual async Task<bool> LoadConfigurations(string deviceSerialNumber,
            bool tryToConnectToDevice = false)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Load ProbesManagement");

                // Selecting the device first lets callers open this screen for a device that is
                // not yet the selected one.
                if (tryToConnectToDevice)
                {
                    await _deviceManager.SelectDevice(deviceSerialNumber);
                }

                _armCompensationSupport = await _deviceManager.GetArmCompensationSupport();

                // if device is not loaded or selected then make it fail and dont do anything
                _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
                // These fields are set only after validation succeeds, so a failed validation
                // leaves the serial number, model and capability flag unchanged.
                DeviceSerialNumber = deviceSerialNumber;
                IsDeviceIProbeCapable = _deviceManager.IsDeviceIProbeCapable;
                DeviceType = _deviceManager.DeviceType;

                // Attached here and detached in Dispose. Each handler below ignores the event
                // while the screen is inactive, except that the connection handlers still update
                // IsProbeManagementEnable.
                _deviceManager.ConnectionToSelectedDeviceLost += DeviceManagerOnConnectionToActiveDeviceLost;
                _deviceManager.ConnectionToSelectedDeviceRestored += DeviceManagerOnConnectionToSelectedDeviceRestored;
                _deviceManager.LaserLineProbeConnected += DeviceManagerLlpConnected;
                _deviceManager.LaserLineProbeDisconnected += DeviceManagerLlpDisconnected;
                _deviceManager.ActiveProbeChanged += ActiveProbeChanged;
                _deviceManager.ProbeConnected += ProbeConnected;
                _deviceManager.ProbeDisconnected += ProbeDisconnected;

                // Enabling must happen before the refresh, because RefreshProbesList returns early
                // while disabled.
                IsProbeManagementEnable = true;

                // An inactive screen skips the refresh here, because OnActivate refreshes when the
                // screen is shown.
                if (IsActive)
                {
                    await RefreshProbesList();
                }

                return true;
            }
            catch (Exception exception)
            {
                _promptManager.ShowPrompt(
                    new Prompt(exception.Message, PromptCategory.Error, PromptInputType.Ok));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            return false;
        }

        /// <summary>
        /// Each of these actions opens the matching compensation or test screen through
        /// OpenCompensationUi, loaded for the current device serial number.
        /// </summary>
        public void OpenLlpCompensationAction()
        {
            OpenCompensationUi<LlpPlaneCalibrationViewModel>();
        }

        public void OpenHoleCompensationAction()
        {
            OpenCompensationUi<HoleCompensationViewModel>();
        }

        public void OpenSphereCompensationAction()
        {
            OpenCompensationUi<SphereCalibrationViewModel>();
        }

        public void OpenSpatAction()
        {
            OpenCompensationUi<SinglePointArticulationTestViewModel>();
        }

        public void OpenUserCompensationAction()
        {
            OpenCompensationUi<ArmCalibrationViewModel>();
        }

        private async void DeviceManagerLlpConnected(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }

            await RefreshProbesList();
            // The list is refreshed first and the prompt shown afterwards. The event parameter is
            // placed into the message text.
            _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_LlpConnected, e.Parameter),
                PromptCategory.Information));
        }

        private async void DeviceManagerLlpDisconnected(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }

            await RefreshProbesList();
            _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_LlpDisconnected, e.Parameter),
                PromptCategory.Information));
        }

        private async void ActiveProbeChanged(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }

            await RefreshProbesList();
        }

        private async void ProbeDisconnected(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }

            await RefreshProbesList();
        }

        private async void ProbeConnected(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }

            await RefreshProbesList();
        }

        private async void DeviceManagerOnConnectionToSelectedDeviceRestored(object sender, EventArgs e)
        {
            // Runs even while the screen is inactive, so refreshing works again as soon as the
            // screen is next shown.
            IsProbeManagementEnable = true;

            if (!IsActive)
            {
                return;
            }

            _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_DeviceReconnected, e.Parameter),
                PromptCategory.Information));

            await RefreshProbesList();
        }

        private void DeviceManagerOnConnectionToActiveDeviceLost(object sender, EventArgs e)
        {
            // Disables refreshing, so device events and messages do nothing until the connection
            // is restored. This also happens when the screen is inactive.
            IsProbeManagementEnable = false;

            if (!IsActive)
            {
                return;
            }

            // The error prompt is shown only while the screen is active.
            _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_DeviceDisconnected, e.Parameter),
                PromptCategory.Error, PromptInputType.Ok, true));
        }

        /// <summary>
        /// Turns on live filtering for the named properties, so an item is re-filtered when one of
        /// those properties changes rather than only when the filter is reassigned. Views that do
        /// not support live shaping, or cannot change it, are left as they are.
        /// </summary>
        private void ActiveLiveFiltering(ICollectionView collectionView, IEnumerable<string> involvedProperties)
        {
            if (!(collectionView is ICollectionViewLiveShaping liveShapingList))
            {
                return;
            }

            if (!liveShapingList.CanChangeLiveFiltering)
            {
                return;
            }

            foreach (var involvedProperty in involvedProperties)
            {
                liveShapingList.LiveFilteringProperties.Add(involvedProperty);
            }

            liveShapingList.IsLiveFiltering = true;
        }

        private async void DuplicateProbe(IProbeManagementProbeItem model)
        {
            await CreateNewProbeModel(model);
        }

        private async void EditProbe(IProbeManagementProbeItem model)
        {
            await OpenProbeViewModel(model.ProbeModel);
        }

        private async Task CreateNewProbeModel(IProbeManagementProbeItem probeToClone = null)
        {
            // Cloning copies the given probe's model into a new editor. Without a probe, a blank
            // hard probe editor is opened.
            if (probeToClone != null)
            {
                OpenCloneProbeViewModel(probeToClone.ProbeModel);
            }
            else
            {
                await OpenNewProbeViewModel(ProbeType.HardProbe);
            }
        }

        /// <summary>
        /// The editor is created for the requested type and filled from the device. When loading
        /// fails, it is disposed instead of shown.
        /// </summary>
        private async Task OpenNewProbeViewModel(ProbeType newProbeType)
        {
            IProbeViewModel newProbeViewModel = LoadNewProbeViewModel(newProbeType);

            _busyIndicatorService.ShowBusyIndicator();

            bool isLoaded = await newProbeViewModel
                .LoadNewProbeData(DeviceSerialNumber, newProbeType);

            _busyIndicatorService.HideBusyIndicator();

            if (isLoaded)
            {
                NavigationService.NavigateTo(newProbeViewModel);
            }
            else
            {
                newProbeViewModel.Dispose();
            }
        }

        /// <summary>
        /// Runs synchronously with no busy indicator. It navigates to the clone editor whatever
        /// LoadProbeToClone produces.
        /// </summary>
        private void OpenCloneProbeViewModel(ProbeBaseModel probeModel)
        {
            IProbeViewModel newProbeViewModel = LoadNewProbeViewModel(probeModel.Type);

            newProbeViewModel.LoadProbeToClone(DeviceSerialNumber, probeModel);

            NavigationService.NavigateTo(newProbeViewModel);
        }

        /// <summary>
        /// Opens the editor for an existing probe. If SetCurrentProbe reports false, the editor is
        /// disposed and no navigation happens. Exceptions become error prompts.
        /// </summary>
        private async Task OpenProbeViewModel(ProbeBaseModel probeModel)
        {
            IProbeViewModel selectNewProbeTypeViewModel = LoadNewProbeViewModel(probeModel.Type);

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                if (await selectNewProbeTypeViewModel.SetCurrentProbe(probeModel, DeviceSerialNumber))
                {
                    NavigationService.NavigateTo(selectNewProbeTypeViewModel);
                }
                else
                {
                    selectNewProbeTypeViewModel.Dispose();
                }
            }
            catch (Exception exception)
            {
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        private IProbeViewModel LoadNewProbeViewModel(ProbeType probeType)
        {
            return _viewModelFactory.CreateProbeViewModel(probeType);
        }

        /// <summary>
        /// Sends the serial numbers already listed so the manager can tell a newly connected probe
        /// from known ones. A non-empty returned serial counts as a detection.
        /// </summary>
        public async Task TryToDetectNewProbe()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Try To Detect Connected Probe");

                var knownProbeNumberList = ProbesList.Select(probe => probe.ProbeModel.SerialNumber).ToList();

                var detectedProbeSerialNumber = await _probesManager.TryToDetectProbe(knownProbeNumberList);
                if (!string.IsNullOrEmpty(detectedProbeSerialNumber))
                {
                    // Set but never cleared here, so once a probe is detected the flag stays true
                    // for the life of this view model.
                    ProbesListChanged = true;
                    _promptManager.ShowPrompt(new Prompt(
                        string.Format(Resources.AddNewProbe_SuccessMsg, detectedProbeSerialNumber),
                        PromptCategory.Success));
                }
            }
            catch (Exception exception)
            {
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            // Runs after detection whether detection succeeded, found nothing or failed.
            await RefreshProbesList();
        }

        public async Task ClearProbesList()
        {
            Prompt userWarningRequest = new Prompt(Resources.ProbeManagementViewModel_ClearProbesListConfirmationMessage,
                PromptCategory.Information, PromptInputType.YesNo, true);

            // Only an explicit No cancels. Any other prompt result goes on to clear the list.
            if (await _promptManager.ShowPromptAsync(userWarningRequest) == PromptResult.No)
            {
                return;
            }

            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Clearing probes list");

                await _probesManager.ClearProbesList();
                ProbesListChanged = true;
            }
            catch (Exception exception)
            {
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            // Runs after clearing whether the clear succeeded or failed, so the list reflects what
            // the device now holds.
            await RefreshProbesList();
        }

        private IEnumerable<IProbeManagementProbeItem> CreateProbeManagementItems(
            IEnumerable<ProbeBaseModel> probesList)
        {
            return new RangeObservableCollection<IProbeManagementProbeItem>(
                probesList.Select(CreateNewProbeManagementItemViewModel));
        }

        /// <summary>
        /// Maps the probe type to the item view model class. Intelligent and SMR intelligent probes
        /// share one class, and every laser line variant shares another. Example: LaserLineV6SD
        /// gets the LLP item, and HardProbe falls to the default generic item.
        /// </summary>
        private IProbeManagementProbeItem CreateNewProbeManagementItemViewModel(ProbeBaseModel probeModel)
        {
            IProbeManagementProbeItem viewModel;

            switch (probeModel.Type)
            {
                case ProbeType.IntelligentProbe:
                case ProbeType.SmrIntelligentProbe:
                    viewModel = _viewModelFactory
                        .GetInstance<ProbeManagementIProbeItemViewModel, IProbeManagementProbeItem>();
                    break;

                case ProbeType.SensorProbe:
                    viewModel = _viewModelFactory
                        .GetInstance<ProbeManagementSensorProbeItemViewModel, IProbeManagementProbeItem>();
                    break;

                case ProbeType.TriggerProbe:
                    viewModel = _viewModelFactory
                        .GetInstance<ProbeManagementTouchProbeItemViewModel, IProbeManagementProbeItem>();
                    break;

                case ProbeType.LaserLineV1:
                case ProbeType.LaserLineV2:
                case ProbeType.LaserLineV3:
                case ProbeType.LaserLineV4:
                case ProbeType.LaserLineV5:
                case ProbeType.LaserLineV6:
                case ProbeType.LaserLineV6Color:
                case ProbeType.LaserLineV6SD:
                case ProbeType.LaserLineV6DS:
                case ProbeType.LaserLineV7R:
                case ProbeType.LaserLineV7P:
                case ProbeType.LaserLineV7S:
                case ProbeType.LaserLineV7E:
                    viewModel = _viewModelFactory
                        .GetInstance<ProbeManagementLlpItemViewModel, IProbeManagementProbeItem>();
                    break;

                default:
                    viewModel = _viewModelFactory
                        .GetInstance<ProbeManagementProbeItemViewModel, IProbeManagementProbeItem>();
                    break;
            }

            // Each item receives the device model along with its probe, so item-level behavior can
            // depend on the arm type.
            viewModel.LoadData(probeModel, DeviceType);

            return viewModel;
        }

        /// <summary>
        /// T selects which compensation screen the factory builds. The screen is loaded with the
        /// device serial number and false, and it is shown only if loading does not throw.
        /// </summary>
        private async void OpenCompensationUi<T>() where T : ICalibrationViewModel
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                ICalibrationViewModel compensationViewModel = _viewModelFactory.GetInstance<T, ICalibrationViewModel>();

                await compensationViewModel.LoadData(DeviceSerialNumber, false);

                NavigationService.NavigateTo(compensationViewModel);
            }
            catch (Exception exception)
            {
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }


        /// <summary>
        /// Saves the probe state before closing. If saving succeeds, closing is allowed at once.
        /// Otherwise the user is asked, and only a Yes answer lets the screen close.
        /// </summary>
        public override async void CanClose(Action<bool> callBackHandler)
        {
            _busyIndicatorService.ShowBusyIndicator();

            bool storeStatus = await _probesManager.SaveProbeState();

            _busyIndicatorService.HideBusyIndicator();

            if (storeStatus)
            {
                callBackHandler(true);
                return;
            }

            PromptResult promptResult = await _promptManager.ShowPromptAsync(new Prompt(
                Resources.ProbeManagementExitWithoutStoreActiveProbe_ConfirmMessag,
                PromptCategory.Information,
                PromptInputType.YesNo, true));

            callBackHandler(promptResult == PromptResult.Yes);
        }

        protected override void OnInitialize()
        {
            // The default view is shared by all bindings to ProbesList. It is wrapped once here
            // and kept for the life of the screen.
            ItemsToShow = CollectionViewSource.GetDefaultView(ProbesList);
            ItemsToShow.Filter = null;

            // Live filtering on IsMyProbe keeps the "my probes" filter current when an item's
            // ownership changes without a refresh.
            ActiveLiveFiltering(ItemsToShow, new[] { "IsMyProbe" });

            // Runs the command of the first checked crumb to apply its filter. At start this is
            // the "my probes" filter.
            BreadCrumbItems.First(x => x.IsChecked)?.Command.Execute(null);
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            // Aggregator messages reach the IHandle methods only between activation and
            // deactivation. Every activation also refreshes the list.
            _eventAggregator.Subscribe(this);

            await RefreshProbesList();
        }

        protected override void OnDeactivate(bool closed)
        {
            _eventAggregator.Unsubscribe(this);
            base.OnDeactivate(closed);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the device manager handlers that LoadConfigurations attached, so the
                // device manager no longer calls into this view model after disposal.
                _deviceManager.ConnectionToSelectedDeviceLost -= DeviceManagerOnConnectionToActiveDeviceLost;
                _deviceManager.ConnectionToSelectedDeviceRestored -= DeviceManagerOnConnectionToSelectedDeviceRestored;
                _deviceManager.LaserLineProbeConnected -= DeviceManagerLlpConnected;
                _deviceManager.LaserLineProbeDisconnected -= DeviceManagerLlpDisconnected;
                _deviceManager.ActiveProbeChanged -= ActiveProbeChanged;
                _deviceManager.ProbeConnected -= ProbeConnected;
                _deviceManager.ProbeDisconnected -= ProbeDisconnected;
                ProbesList?.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
