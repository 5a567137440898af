/*
 * Settings page for an 8-axis external axis: on activation it asks the service whether the
 * hardware is present, shows the page only then, and reads the enabled state as a baseline.
 * Toggling calls the service and refreshes serial number, firmware and active compensation; a
 * pending change is simply a difference from the baseline, cleared by SaveChanges or undone by
 * RevertChangesAsync. While active it listens for length-unit changes to re-display compensation
 * values, and for disconnection, which forces the state to disabled.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.ViewModels.Arm;

namespace GarroDex.Presentation.EightAxis
{
    /// <summary>
    /// <see cref="IHardwareConfigurationSetting"/> implementation for 8-axis sensors.
    /// </summary>
    public sealed class HardwareConfigurationSettingViewModel : Caliburn.Micro.Screen, IHardwareConfigurationSetting
    {
        private readonly IEightAxisApplicationService _eightAxisApplicationService;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly INavigationService _navigationService;
        private readonly IPromptManager _promptManager;

        private bool _isVisible;
        /// <summary>
        /// Baseline enabled state; it changes only on activation, save or disconnection.
        /// </summary>
        private bool _initialIsEnabled;
        private bool _isEnabled;
        private ActiveCompensationViewModel _activeCompensation;
        private string _serialNumber;
        private string _firmwareVersion;

        public HardwareConfigurationSettingViewModel(IEightAxisApplicationService eightAxisApplicationService, IBusyIndicatorService busyIndicatorService, INavigationService navigationService, IPromptManager promptManager)
        {
            _eightAxisApplicationService = eightAxisApplicationService;
            _busyIndicatorService = busyIndicatorService;
            _navigationService = navigationService;
            _promptManager = promptManager;

            DisplayName = "8-Axis";
        }

        /// <inheritdoc/>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            private set
            {
                _isVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        /// <inheritdoc/>
        public bool HasPendingChanges
        {
            get
            {
                // Only the enabled flag is tracked, so any toggle since the baseline counts as a
                // pending change.
                return _initialIsEnabled != _isEnabled;
            }
        }

        /// <inheritdoc/>
        public async Task RevertChangesAsync()
        {
            if (!HasPendingChanges)
            {
                return;
            }

            // With a single Boolean differing from the baseline, one more toggle restores it, and
            // refreshes the displayed information.
            await EnableDisableExternalAxis();
        }

        /// <inheritdoc/>
        public void SaveChanges()
        {
            _initialIsEnabled = _isEnabled;
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            private set
            {
                // Dependents are notified because CanShowLog, CanCompensate and HasPendingChanges
                // all derive from this value.
                _isEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
                NotifyOfPropertyChange(nameof(CanShowLog));
                NotifyOfPropertyChange(nameof(CanCompensate));
                NotifyOfPropertyChange(nameof(HasPendingChanges));
            }
        }
        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            private set
            {
                _serialNumber = value;
                NotifyOfPropertyChange(nameof(SerialNumber));
            }
        }
        public string FirmwareVersion
        {
            get
            {
                return _firmwareVersion;
            }
            private set
            {
                _firmwareVersion = value;
                NotifyOfPropertyChange(nameof(FirmwareVersion));
            }
        }

        /// <summary>
        /// Active compensation.
        /// </summary>
        public ActiveCompensationViewModel ActiveCompensation
        {
            get { return _activeCompensation; }
            private set { Set(ref _activeCompensation, value); }
        }

        /// <summary>
        /// async void because it overrides a void hook; failures are caught here and shown as an
        /// error prompt, since nothing awaits this method.
        /// </summary>
        protected override async void OnActivate()
        {
            await _busyIndicatorService.ShowBusyIndicatorAsync();
            try
            {
                IsVisible = await _eightAxisApplicationService.IsAvailableAsync();
                // Handlers are subscribed only when the hardware is available, so an unavailable
                // device leaves the page hidden with no listeners.
                if (IsVisible)
                {
                    AppGlobalSettings.Instance.PropertyChanged += OnGlobalSettingsPropertyChanged;
                    _eightAxisApplicationService.Disconnected += OnEightAxisApplicationServiceDisconnected;
                    // The hardware's state becomes both the baseline and the current value, so the
                    // page opens with no pending changes.
                    _initialIsEnabled = await _eightAxisApplicationService.IsEnabledAsync();
                    IsEnabled = _initialIsEnabled;
                    await UpdateEightAxisInformation();
                }
            }
            catch (Exception ex)
            {
                await _promptManager.ShowPromptAsync(new Prompt(ex.Message, PromptCategory.Error, PromptInputType.Ok, true));
            }
            finally
            {
                await _busyIndicatorService.HideBusyIndicatorAsync();
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Unsubscribed unconditionally, including when OnActivate never subscribed.
            AppGlobalSettings.Instance.PropertyChanged -= OnGlobalSettingsPropertyChanged;
            _eightAxisApplicationService.Disconnected -= OnEightAxisApplicationServiceDisconnected;
        }

        /// <summary>
        /// Flips the enabled state on the hardware; on failure the previous state is restored and
        /// the error shown.
        /// </summary>
        public async Task EnableDisableExternalAxis()
        {
            await _busyIndicatorService.ShowBusyIndicatorAsync();
            // previousValue is the state to restore in the catch block; it is moved forward once
            // EnableAsync succeeds.
            bool previousValue = IsEnabled;
            bool newVale = !previousValue;
            try
            {
                await _eightAxisApplicationService.EnableAsync(newVale);
                IsEnabled = newVale;
                previousValue = newVale;
                // If this refresh throws, IsEnabled keeps the new value because the hardware
                // call itself succeeded.
                await UpdateEightAxisInformation();
            }
            catch (Exception ex)
            {
                IsEnabled = previousValue;
                await _promptManager.ShowPromptAsync(new Prompt(ex.Message, PromptCategory.Error, PromptInputType.Ok, true));
            }
            finally
            {
                await _busyIndicatorService.HideBusyIndicatorAsync();
            }
        }

        /// <summary>
        /// By Caliburn.Micro convention this guard enables the Compensate action, and CanShowLog
        /// enables ShowLog.
        /// </summary>
        public bool CanCompensate
        {
            get
            {
                return IsEnabled;
            }
        }

        public void Compensate()
        {
            _navigationService.NavigateTo<CompensationWizardViewModel>();
        }
        
        public bool CanShowLog
        {
            get
            {
                return IsEnabled;
            }
        }

        public void ShowLog()
        {
            _navigationService.NavigateTo<CompensationLogViewModel>();
        }

        /// <summary>
        /// When disabled, the hardware is not queried and the display is reset to empty values.
        /// </summary>
        private async Task UpdateEightAxisInformation()
        {
            if (IsEnabled)
            {
                SerialNumber = await _eightAxisApplicationService.GetSerialNumber();
                FirmwareVersion = await _eightAxisApplicationService.GetFirmwareVersion();
                CompensationDto compensation = await _eightAxisApplicationService.GetActiveCompensationAsync();
                ActiveCompensation = new ActiveCompensationViewModel(compensation.IsValid, compensation.TimeStamp, compensation.VerticalError, compensation.RadialError, compensation.TangentialError, AppGlobalSettings.Instance.SelectedLengthUnit);
            }
            else
            {
                SerialNumber = string.Empty;
                FirmwareVersion = string.Empty;
                ActiveCompensation = new ActiveCompensationViewModel();
            }
        }

        private void OnGlobalSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A hidden page has no compensation to re-display.
            if (!IsVisible)
            {
                return;
            }

            if (e.PropertyName == nameof(AppGlobalSettings.SelectedLengthUnit))
            {
                LengthUnitEnum unit = AppGlobalSettings.Instance.SelectedLengthUnit;
                ActiveCompensation?.DisplayInUnits(unit);
            }
        }

        private async void OnEightAxisApplicationServiceDisconnected(object sender, EventArgs e)
        {
            // The baseline is reset along with the current value, so a disconnection does not
            // count as a pending change and RevertChangesAsync will not try to re-enable.
            _initialIsEnabled = false;
            IsEnabled = false;
            await UpdateEightAxisInformation();
            await _promptManager.ShowPromptAsync(new Prompt(Resources.EightAxisSettingsDisconnectedMessage, PromptCategory.Warning, PromptInputType.Ok, true));
        }
    }
}
