/*
 * Backs a screen that shows an arm's identity, battery state and hardware settings, and sends each
 * setting change to the device as soon as the user makes it. LoadConfigurations must run first. It
 * fetches the device configuration into the tracked model, and the injected settings are activated
 * once the screen is also active. Each command handler writes to the device before it updates the
 * model, so the model only holds values the device accepted. While the screen is active, a timer
 * reloads battery details. Closing with pending changes asks the user, then writes the original
 * model back to the device and reverts the settings.
 */
using Autofac;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Arm;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Views;
using Velnonor.Ux.DataModels;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using GarroDex.Presentation.Attributes;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using GarroDex.Presentation.Core.Patterns;

namespace GarroDex.Presentation.ViewModels.Arm
{
    [View(typeof(DeviceHeaderView), Context = "Header")]
    public class HardwareConfigurationViewModel : TrackableViewModel<HardwareConfigurationModel>, IHelpContext
    {
        private readonly IAtlServiceManager _atlServiceManager;
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Created once and reused across activations. The interval is assigned on each activation,
        /// and the timer is stopped on deactivation.
        /// </summary>
        private readonly Timer _refreshBatteryInfoTimer;
        /// <summary>
        /// Gates ActivateSettings in OnActivate. Settings are only activated after a configuration
        /// has been loaded.
        /// </summary>
        private bool _wereConfigurationsLoaded;
        private readonly ILogger _logger;
        /// <summary>
        /// Extra setting sections that take part in dirty tracking, saving, reverting and
        /// activation alongside the arm's own model.
        /// </summary>
        private readonly List<IHardwareConfigurationSetting> _settings;
        private string _driverVersion;

        public HardwareConfigurationViewModel(IAtlServiceManager atlServiceManager, IPromptManager promptManager, IBusyIndicatorService busyIndicatorService,
                                              IDeviceManager deviceManager, IEnumerable<IHardwareConfigurationSetting> settings)
        {
            _atlServiceManager = atlServiceManager;
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _deviceManager = deviceManager;
            // Materialising the injected sequence enumerates it once and fixes the order in which
            // settings are activated, saved and reverted.
            _settings = settings.ToList();
            _logger = Log.ForContext(GetType());

            // Milliseconds between battery reloads. The value is read when the timer is started in
            // OnActivate, so a change only takes effect on the next activation.
            RefreshBatteryDelay = 5000;
            _refreshBatteryInfoTimer = new Timer();
            // System.Timers raises Elapsed on a thread-pool thread, so RefreshBatteryInfo runs off
            // the UI thread.
            _refreshBatteryInfoTimer.Elapsed += RefreshBatteryInfo;

            GoBackCommand = new RelayCommand(Close);
            IsStressStopsEnableChangedCommand = new RelayCommand<bool>(OnIsStressStopsEnableChangedCommandExecuted);
            EnableWorkingVolumeLimitCommand = new RelayCommand<bool>(OnEnableWorkingVolumeLimitCommandExecuted);
            IsAxisFlipHorizontalChangedCommand = new RelayCommand<bool>(OnIsAxisFlipHorizontalChangedCommandExecuted);
            IsAxisFlipVerticalChangedCommand = new RelayCommand<bool>(OnIsAxisFlipVerticalChangedCommandExecuted);
            IsAxisSwapHorzVertChangedCommand = new RelayCommand<bool>(OnIsAxisSwapHorzVertChangedCommandExecuted);
            BackButtonChangedCommand = new RelayCommand<BackButtonConfig>(OnBackButtonChangedCommandExecuted);
            TrackingSpeedChangedCommand = new RelayCommand<double>(OnTrackingSpeedChangedCommandExecuted);
        }

        public string HelpTopic => "Configuration";

        /// <summary>
        /// The screen is dirty if either the base model or any single setting reports pending
        /// changes. Settings report through HasPendingChanges, not IsModelDirty.
        /// </summary>
        public override bool IsModelDirty => base.IsModelDirty || Settings.Any(x => x.HasPendingChanges);

        /// <summary>
        /// Drives both SaveChanges (nothing is saved when false) and CanClose (closing is allowed
        /// at once when false).
        /// </summary>
        public override bool HasPendingChanges => base.HasPendingChanges || Settings.Any(x => x.HasPendingChanges);

        public bool WereConfigurationsLoaded
        {
            get => _wereConfigurationsLoaded;
            private set => Set(ref _wereConfigurationsLoaded, value);
        }

        public ObservableCollection<BreadCrumbItem> BreadCrumbItems { get; set; }

        /// <summary>
        /// Every device call in this class passes this serial number, read from the current model
        /// at the time of the call.
        /// </summary>
        public string DeviceSerialNumber => CurrentModel.ArmSerialNumber;

        public double ArmFirmwareVersion => CurrentModel.ArmFirmwareVersion;

        [ExcludeFromCodeCoverage]
        public string DriverVersion
        {
            get => _driverVersion;
            private set => Set(ref _driverVersion, value);
        }
        public DateTime ArmCalibrationDate => CurrentModel.ArmCalibrationDate;

        public bool ArmBatteryIsCharging => CurrentModel.ArmBatteryIsCharging;

        /// <summary>
        /// The five models listed here are the same ones that show a second battery. For them the
        /// label gets the suffix " 1" to pair with SecondaryArmBatteryText's " 2". Any other model
        /// gets the plain label.
        /// </summary>
        public string ArmBatteryText => $"{Properties.Resources.DeviceBatteryLevel}{(CurrentModel.ArmModel == GarroDexModel.Quantum3D ||
                                                                                                  CurrentModel.ArmModel == GarroDexModel.Freedom3D ||
                                                                                                  CurrentModel.ArmModel == GarroDexModel.Freedom ||
                                                                                                  CurrentModel.ArmModel == GarroDexModel.Freedom3DPlusScanner ||
                                                                                                  CurrentModel.ArmModel == GarroDexModel.FreedomPlusScanner ? " 1" : string.Empty)}";

        public double ArmBatteryLevel => CurrentModel.ArmBatteryLevel;

        public bool IsSecondaryBatteryInformationVisible => CurrentModel.ArmModel == GarroDexModel.Quantum3D ||
                                                                    CurrentModel.ArmModel == GarroDexModel.Freedom3D ||
                                                                    CurrentModel.ArmModel == GarroDexModel.Freedom ||
                                                                    CurrentModel.ArmModel == GarroDexModel.Freedom3DPlusScanner ||
                                                                    CurrentModel.ArmModel == GarroDexModel.FreedomPlusScanner;

        public string SecondaryArmBatteryText => $"{Properties.Resources.DeviceBatteryLevel} 2";

        public bool SecondaryArmBatteryIsCharging => CurrentModel.SecondaryArmBatteryIsCharging;

        public double SecondaryArmBatteryLevel => CurrentModel.SecondaryArmBatteryLevel;

        public bool IsStressStopsEnable
        {
            get => CurrentModel.IsStressStopsEnable;
            // Goes through UpdateModelProperty with both the original and current values, so the
            // base class can compare the new value against what was loaded. The command handlers
            // call this setter only after the device write succeeds.
            set => UpdateModelProperty(OriginalModel.IsStressStopsEnable, CurrentModel.IsStressStopsEnable, value, newValue => { CurrentModel.IsStressStopsEnable = newValue; });
        }

        /// <summary>
        /// Only two of the models that show a second battery also expose the working volume limit.
        /// </summary>
        public bool IsWorkingVolumeLimitVisible => CurrentModel.ArmModel == GarroDexModel.Freedom3D ||
                                                                CurrentModel.ArmModel == GarroDexModel.Freedom;

        public bool WorkingVolumeLimitEnabled
        {
            get => CurrentModel.WorkingVolumeLimitEnabled;
            set => UpdateModelProperty(OriginalModel.WorkingVolumeLimitEnabled, CurrentModel.WorkingVolumeLimitEnabled, value, newValue => { CurrentModel.WorkingVolumeLimitEnabled = newValue; });
        }

        public bool IsAxisFlipHorizontal
        {
            get => CurrentModel.IsAxisFlipHorizontal;
            set => UpdateModelProperty(OriginalModel.IsAxisFlipHorizontal, CurrentModel.IsAxisFlipHorizontal, value, newValue => { CurrentModel.IsAxisFlipHorizontal = newValue; });
        }

        public bool IsAxisFlipVertical
        {
            get => CurrentModel.IsAxisFlipVertical;
            set => UpdateModelProperty(OriginalModel.IsAxisFlipVertical, CurrentModel.IsAxisFlipVertical, value, newValue => { CurrentModel.IsAxisFlipVertical = newValue; });
        }

        public bool IsAxisSwapHorzVert
        {
            get => CurrentModel.IsAxisSwapHorzVert;
            set => UpdateModelProperty(OriginalModel.IsAxisSwapHorzVert, CurrentModel.IsAxisSwapHorzVert, value, newValue => { CurrentModel.IsAxisSwapHorzVert = newValue; });
        }

        public BackButtonConfig BackButton
        {
            get => CurrentModel.BackButton;
            // The getter reads CurrentModel, so a NotifyOfPropertyChange with no model change
            // makes a bound control re-read the last accepted value.
            set => UpdateModelProperty(OriginalModel.BackButton, CurrentModel.BackButton, value, newValue => { CurrentModel.BackButton = newValue; });
        }

        public int TrackingSpeed
        {
            get => CurrentModel.TrackingSpeed;
            set => UpdateModelProperty(OriginalModel.TrackingSpeed, CurrentModel.TrackingSpeed, value, newValue => { CurrentModel.TrackingSpeed = newValue; });
        }

        /// <summary>
        /// Builds a new list on each read. It always holds the same four options, in this order.
        /// </summary>
        public List<BackButtonConfig> BackButtonConfigsAvailable => new List<BackButtonConfig> { BackButtonConfig.Centers, BackButtonConfig.RightMouseButton, BackButtonConfig.CenterMouseButton, BackButtonConfig.ApplicationSpecific };

        /// <summary>
        /// Exposed as text for the view. The tracking-speed handler itself does not check the value
        /// against them.
        /// </summary>
        public string TrackingSpeedLowerBoundStr => "2";
        public string TrackingSpeedUpperBoundStr => "1000";
        public int RefreshBatteryDelay { get; set; }
        public IEnumerable<IHardwareConfigurationSetting> Settings => _settings;
        public RelayCommand GoBackCommand { get; }
        public RelayCommand<bool> IsStressStopsEnableChangedCommand { get; }
        public RelayCommand<bool> EnableWorkingVolumeLimitCommand { get; }
        public RelayCommand<bool> IsAxisFlipHorizontalChangedCommand { get; }
        public RelayCommand<bool> IsAxisFlipVerticalChangedCommand { get; }
        public RelayCommand<bool> IsAxisSwapHorzVertChangedCommand { get; }
        public RelayCommand<BackButtonConfig> BackButtonChangedCommand { get; }
        public RelayCommand<double> TrackingSpeedChangedCommand { get; }

        /// <summary>
        /// The arm's own properties have already been written to the device by the command
        /// handlers. Saving therefore only saves each setting section, shows a success prompt and
        /// then calls UpdateModelChanges. When nothing is pending, it returns after logging, with
        /// no prompt.
        /// </summary>
        public void SaveChanges()
        {
            _logger.Information("Save Configurations");
            if (!HasPendingChanges)
                return;

            foreach (IHardwareConfigurationSetting setting in Settings)
            {
                setting.SaveChanges();
            }
            _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_HardwareConfigSave__Success, PromptCategory.Success));
            UpdateModelChanges();
        }
        /// <summary>
        /// Only closes the screen. Any pending changes go through CanClose, which asks whether to
        /// revert them.
        /// </summary>
        public void CancelChanges()
        {
            this.Close();
        }

        /// <summary>
        /// Returns true when the configuration was loaded. On any failure in selecting, validating
        /// or loading, it shows the exception message as an error prompt and returns false. The
        /// finally block hides the busy indicator on both paths.
        /// </summary>
        public virtual async Task<bool> LoadConfigurations(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information("Load HardwareConfiguration");
                // When asked to connect, the device is selected first so that the validation below
                // can pass for a device that was not yet selected.
                if (tryToConnectToDevice)
                    await _deviceManager.SelectDevice(deviceSerialNumber);

                _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

                HardwareConfigurationModel deviceConfs = await _deviceManager.LoadHardwareConfigs(deviceSerialNumber);
                // The loaded configuration becomes the baseline that later changes are tracked
                // against.
                ReloadOriginalModel(deviceConfs);
                DriverVersion = _atlServiceManager.DeviceManager.GetGarroDexDriverVersion();

                WereConfigurationsLoaded = true;

                // Covers loading after the screen is already active. If loading happens before
                // activation, OnActivate activates the settings instead.
                if (IsActive)
                {
                    ActivateSettings();
                }

                return true;
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            return false;
        }

        /// <summary>
        /// When nothing is pending, the callback gets true at once. Otherwise the user is asked
        /// with a Yes/No prompt, and the answer is handed to RevertChanges, which invokes the
        /// callback itself.
        /// </summary>
        public override async void CanClose(Action<bool> callBackHandler)
        {
            if (!HasPendingChanges)
            {
                callBackHandler.Invoke(true);
                return;
            }

            RevertChanges(await _promptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_HardwareConfig_HasChanges, PromptCategory.Information, PromptInputType.YesNo, true)), callBackHandler);
        }

        #region Event Handlers
        /// <summary>
        /// Every handler in this region follows one pattern. A value equal to the current one is
        /// ignored. The device is updated first, under the busy indicator. On failure the error is
        /// shown and a property change is raised so the bound control re-reads the unchanged model
        /// value, which undoes the toggle on screen. Only after success is the property set, which
        /// records it as a pending change.
        /// </summary>
        private async void OnIsStressStopsEnableChangedCommandExecuted(bool isStressStopsEnableNewValue)
        {
            if (IsStressStopsEnable == isStressStopsEnableNewValue)
                return;

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                await _deviceManager.UpdateStressStopsEnable(DeviceSerialNumber, isStressStopsEnableNewValue);
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => IsStressStopsEnable);
                // Returning inside the catch still runs the finally block, so the busy indicator
                // is hidden on the failure path as well.
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
            IsStressStopsEnable = isStressStopsEnableNewValue;
        }

        private async void OnEnableWorkingVolumeLimitCommandExecuted(bool enable)
        {
            if (WorkingVolumeLimitEnabled == enable)
                return;

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                await _deviceManager.EnableWorkingVolumeLimit(DeviceSerialNumber, enable);
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => WorkingVolumeLimitEnabled);
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
            WorkingVolumeLimitEnabled = enable;
        }
        /// <summary>
        /// The device takes the mouse properties as one group, so each mouse handler sends the
        /// current values of the others together with the one new value.
        /// </summary>
        private async void OnIsAxisFlipHorizontalChangedCommandExecuted(bool isAxisFlipHorizontalNewValue)
        {
            if (IsAxisFlipHorizontal == isAxisFlipHorizontalNewValue)
                return;

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                // The new flip value is passed directly, because CurrentModel still holds the old
                // one until the write succeeds.
                await _deviceManager.UpdateMouseProperties(DeviceSerialNumber, CurrentModel.TrackingSpeed, isAxisFlipHorizontalNewValue, CurrentModel.IsAxisFlipVertical, CurrentModel.IsAxisSwapHorzVert, CurrentModel.BackButton);
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => IsAxisFlipHorizontal);
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
            IsAxisFlipHorizontal = isAxisFlipHorizontalNewValue;
        }

        private async void OnIsAxisFlipVerticalChangedCommandExecuted(bool isAxisFlipVerticalNewValue)
        {
            if (IsAxisFlipVertical == isAxisFlipVerticalNewValue)
                return;

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                await _deviceManager.UpdateMouseProperties(DeviceSerialNumber, CurrentModel.TrackingSpeed, CurrentModel.IsAxisFlipHorizontal, isAxisFlipVerticalNewValue, CurrentModel.IsAxisSwapHorzVert, CurrentModel.BackButton);
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => IsAxisFlipVertical);
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
            IsAxisFlipVertical = isAxisFlipVerticalNewValue;
        }
        private async void OnIsAxisSwapHorzVertChangedCommandExecuted(bool isAxisSwapHorzVertNewValue)
        {
            if (IsAxisSwapHorzVert == isAxisSwapHorzVertNewValue)
                return;

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                await _deviceManager.UpdateMouseProperties(DeviceSerialNumber, CurrentModel.TrackingSpeed, CurrentModel.IsAxisFlipHorizontal, CurrentModel.IsAxisFlipVertical, isAxisSwapHorzVertNewValue, CurrentModel.BackButton);
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => IsAxisSwapHorzVert);
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
            IsAxisSwapHorzVert = isAxisSwapHorzVertNewValue;
        }

        private async void OnBackButtonChangedCommandExecuted(BackButtonConfig backButtonNewValue)
        {
            if (BackButton == backButtonNewValue)
                return;

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                await _deviceManager.UpdateMouseProperties(DeviceSerialNumber, CurrentModel.TrackingSpeed, CurrentModel.IsAxisFlipHorizontal, CurrentModel.IsAxisFlipVertical, CurrentModel.IsAxisSwapHorzVert, backButtonNewValue);
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => BackButton);
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
            BackButton = backButtonNewValue;
        }

        /// <summary>
        /// The command supplies a double, likely from a slider, and truncates it to int both for
        /// the comparison and for the write. For example, 12.9 becomes 12, so with a current speed
        /// of 12 nothing is sent.
        /// </summary>
        private async void OnTrackingSpeedChangedCommandExecuted(double trackingSpeedNewValue)
        {
            if (TrackingSpeed == (int)trackingSpeedNewValue)
                return;

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                await _deviceManager.UpdateMouseProperties(DeviceSerialNumber, (int)trackingSpeedNewValue, CurrentModel.IsAxisFlipHorizontal, CurrentModel.IsAxisFlipVertical, CurrentModel.IsAxisSwapHorzVert, CurrentModel.BackButton);
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => TrackingSpeed);
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
            TrackingSpeed = (int)trackingSpeedNewValue;
        }
        #endregion

        /// <summary>
        /// Base activation runs first. The battery timer starts on each activation, and the
        /// settings are activated only if a configuration has already been loaded.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            _busyIndicatorService.ShowBusyIndicator();
            StartRefreshingBatteryLoad();

            if (WereConfigurationsLoaded)
                ActivateSettings();

            _busyIndicatorService.HideBusyIndicator();
        }
        /// <summary>
        /// This is the reverse of activation: the timer stops, and each setting is deactivated and
        /// unsubscribed before the base deactivation runs last. The close flag is passed through,
        /// so the settings can tell closing from a plain deactivation.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            _busyIndicatorService.ShowBusyIndicator();
            StopRefreshingBatteryLoad();

            foreach (IHardwareConfigurationSetting setting in _settings)
            {
                setting.Deactivate(close);
                setting.PropertyChanged -= OnHardwareConfigurationSettingPropertyChanged;
            }
            _busyIndicatorService.HideBusyIndicator();
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Subscribing here lets a setting's HasPendingChanges change refresh this screen's
        /// combined dirty state.
        /// </summary>
        private void ActivateSettings()
        {
            foreach (IHardwareConfigurationSetting setting in _settings)
            {
                setting.Activate();
                setting.PropertyChanged += OnHardwareConfigurationSettingPropertyChanged;
            }
        }

        /// <summary>
        /// Only the literal name "HasPendingChanges" triggers a refresh. Both combined properties
        /// are raised because each depends on the settings' state.
        /// </summary>
        private void OnHardwareConfigurationSettingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals("HasPendingChanges"))
            {
                NotifyOfPropertyChange(() => IsModelDirty);
                NotifyOfPropertyChange(() => HasPendingChanges);
            }
        }

        /// <summary>
        /// The delay is applied just before starting, so the current RefreshBatteryDelay is the one
        /// used. The timer repeats until it is stopped.
        /// </summary>
        private void StartRefreshingBatteryLoad()
        {
            _refreshBatteryInfoTimer.Interval = RefreshBatteryDelay;
            _refreshBatteryInfoTimer.Start();
        }
        private void StopRefreshingBatteryLoad()
        {
            _refreshBatteryInfoTimer.Stop();
        }
        /// <summary>
        /// ReloadBatteryDetails gets CurrentModel itself. When it returns true, the four battery
        /// bindings are refreshed so the view re-reads the updated model. When it returns false,
        /// the view is left as it is.
        /// </summary>
        private async void RefreshBatteryInfo(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            if (await _deviceManager.ReloadBatteryDetails(DeviceSerialNumber, CurrentModel))
            {
                NotifyOfPropertyChange(() => ArmBatteryIsCharging);
                NotifyOfPropertyChange(() => ArmBatteryLevel);
                NotifyOfPropertyChange(() => SecondaryArmBatteryIsCharging);
                NotifyOfPropertyChange(() => SecondaryArmBatteryLevel);
            }
        }

        /// <summary>
        /// A No answer keeps the screen open. Any other answer reverts: the original model is
        /// written back to the device, then each setting is reverted in turn. An exception at any
        /// step skips the remaining steps.
        /// </summary>
        private async void RevertChanges(PromptResult messageBoxResult, Action<bool> callBackHandler)
        {
            if (messageBoxResult == PromptResult.No)
            {
                callBackHandler.Invoke(false);
                return;
            }

            bool wasUpdateHardwareConfigsSuccessful = true;
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                await _deviceManager.UpdateHardwareConfigs(DeviceSerialNumber, OriginalModel);
                foreach (IHardwareConfigurationSetting setting in Settings)
                {
                    await setting.RevertChangesAsync();
                }
            }
            catch (Exception)
            {
                // The exception is dropped here. Its only effect is the follow-up prompt below.
                wasUpdateHardwareConfigsSuccessful = false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            if (wasUpdateHardwareConfigsSuccessful)
            {
                callBackHandler.Invoke(true);
            }
            else
            {
                // After a failed revert, the user decides whether to close anyway. Only Yes allows
                // the close, even though the device may now hold partly reverted values.
                PromptResult promptResult = await _promptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_HardwareConfig_ErrorRevertingChanges, PromptCategory.Information, PromptInputType.YesNo, true));
                callBackHandler.Invoke(promptResult == PromptResult.Yes);
            }
        }
    }
}
