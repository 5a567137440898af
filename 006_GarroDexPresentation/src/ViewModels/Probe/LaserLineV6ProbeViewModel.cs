/*
 * Connects a laser-line probe's settings screen to the probe model and, through LlpManager, to the
 * device. The command handlers skip unchanged values, show the busy indicator and send the setting
 * to the device. Only after that call succeeds do they write the value into CurrentModel; on
 * failure they show an error prompt and re-notify, so the bound control snaps back to the model.
 * High-precision mode and windowing share one PrecisionMode value, and color and grayscale share
 * one Mode value, so changing one side re-notifies the other. A PropertyChanged handler, guarded
 * against re-entry, raises dependent notifications and copies the color and precision flags into
 * the settings list view model that LoadSettingsViewModel builds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;

namespace GarroDex.Presentation.ViewModels.Probe
{
    public sealed class LaserLineV6ProbeViewModel : LaserLineBaseProbeViewModel<LaserLineV6ProbeModel>
    {
        /// <summary>
        /// Re-entry guard for the PropertyChanged handler. The handler raises further notifications
        /// itself, and this flag makes those nested calls return at once instead of cascading.
        /// </summary>
        private bool _notifyingFromPropertyChanged;

        public LaserLineV6ProbeViewModel(IPromptManager promptManager, Core.Services.IValidationManager validationManager,
            IDeviceManager deviceManager, IViewModelsFactory viewModelFactory, IFileManager fileManager, 
            IProbesManager probesManager, IBusyIndicatorService busyIndicatorService, Caliburn.Micro.IEventAggregator eventAggregator, 
            ILlpManager llpManager) : base(promptManager, validationManager, deviceManager, viewModelFactory, fileManager, probesManager, busyIndicatorService, eventAggregator, llpManager)
        {
            // The bool handlers below are async void methods and can be passed directly. The other
            // commands wrap Task-returning methods in async lambdas, and those Task-returning
            // methods are also awaited in sequence by RestoreColorDefaults.
            this.HighPrecisionModeChangedCommand = new RelayCommand<bool>(this.EnableHighPrecisionMode);
            this.IsWindowingEnabledChangedCommand = new RelayCommand<bool>(this.EnableWindowing);
            this.RangeFinderLaserOnOffChangedCommand = new RelayCommand<bool>(this.EnableRangeFinderLaser);
            this.IsColorEnabledChangedCommand = new RelayCommand<bool>(this.EnableColor);
            // The double-typed commands receive slider values, which the target methods truncate
            // to int before comparing and sending.
            this.IsGrayscaleEnabledChangedCommand = new RelayCommand<bool>(async x => await this.EnableGrayscale(x));
            this.IsLedEnabledChangedCommand = new RelayCommand<bool>(async x => await this.EnableLed(x));
            this.SelectedColorAlgorithmChangedCommand = new RelayCommand<ColorAlgorithm>(async x => await this.SelectColorAlgorithm(x));
            this.ColorExposureChangedCommand = new RelayCommand<double>(async x => await this.SetColorExposure(x));
            this.ColorBrightnessChangedCommand = new RelayCommand<double>(async x => await this.SetColorBrightness(x));
            this.ColorMaxAutoExposureChangedCommand = new RelayCommand<double>(async x => await this.SetColorMaxAutoExposure(x));
            this.ColorMaxGainChangedCommand = new RelayCommand<double>(async x => await this.SetColorMaxGainExposure(x));

            // Central fan-out for derived notifications and for syncing flags into
            // SettingsViewModel. It relies on the model setters raising PropertyChanged with these
            // property names.
            this.PropertyChanged += (sender, args) =>
            {
                // A notification raised from inside this handler comes back here. Without the
                // guard, the high-precision and windowing branches would notify each other
                // endlessly.
                if (_notifyingFromPropertyChanged)
                    return;

                _notifyingFromPropertyChanged = true;
                    
                try
                {
                    // High precision and windowing both read CurrentModel.PrecisionMode. For
                    // example, switching from Windowed to HighPrecision turns IsWindowingEnabled
                    // false without its own setter running, so the other flag and
                    // IsWindowSelectionEnabled must be re-announced.
                    if (args.PropertyName.Equals(nameof(this.IsHighPrecisionModeEnabled)))
                    {
                        this.NotifyOfPropertyChange(nameof(this.IsWindowingEnabled));
                        this.NotifyOfPropertyChange(nameof(this.IsWindowSelectionEnabled));
                    }

                    if (args.PropertyName.Equals(nameof(this.IsWindowingEnabled)))
                    {
                        this.NotifyOfPropertyChange(nameof(this.IsHighPrecisionModeEnabled));
                        this.NotifyOfPropertyChange(nameof(this.IsWindowSelectionEnabled));
                    }

                    // The three enable flags are computed from the selected algorithm, so they are
                    // re-read whenever it changes.
                    if (args.PropertyName.Equals(nameof(this.SelectedColorAlgorithm)))
                    {
                        this.NotifyOfPropertyChange(nameof(this.IsColorExposureEnabled));
                        this.NotifyOfPropertyChange(nameof(this.IsColorBrightnessEnabled));
                        this.NotifyOfPropertyChange(nameof(this.IsColorMaxAutoExposureEnabled));
                    }

                    // This also runs when EnableGrayscale re-notifies IsColorEnabled, so the
                    // settings list follows grayscale toggles too.
                    if (args.PropertyName.Equals(nameof(this.IsColorEnabled)))
                    {
                        this.SettingsViewModel.IsColorEnabled = this.IsColorEnabled;
                    }
                    
                    // Either flag changing can flip the other through the shared PrecisionMode, so
                    // both are copied every time.
                    if (args.PropertyName.Equals(nameof(this.IsWindowingEnabled))
                        || args.PropertyName.Equals(nameof(this.IsHighPrecisionModeEnabled)))
                    {
                        this.SettingsViewModel.IsWindowingEnabled = this.IsWindowingEnabled;
                        this.SettingsViewModel.IsHighPrecisionModeEnabled = this.IsHighPrecisionModeEnabled;
                    }
                }
                finally
                {
                    _notifyingFromPropertyChanged = false;
                }
            };
        }

        /// <summary>
        /// Unlike the other model-backed properties, this writes CurrentModel directly and
        /// notifies, without going through UpdateModelProperty.
        /// </summary>
        public bool RangeFinderLaserOnOff
        {
            get => this.CurrentModel.RangeFinderLaserOnOff;
            set
            {
                this.CurrentModel.RangeFinderLaserOnOff = value;
                this.NotifyOfPropertyChange(() => this.RangeFinderLaserOnOff);
            }
        }

        /// <summary>
        /// Null until InformationModel exists. The value is refreshed by the scan-arm update
        /// override further down.
        /// </summary>
        public int? DynamicExposure
        {
            get
            {
                return this.InformationModel?.DynamicExposure;
            }
        }

        public double? Saturation
        {
            get
            {
                return this.InformationModel?.Saturation;
            }
        }

        /// <summary>
        /// Reads true only for HighPrecision. Setting false writes Disabled, so clearing this flag
        /// also leaves windowing off.
        /// </summary>
        public bool IsHighPrecisionModeEnabled
        {
            get => this.CurrentModel.PrecisionMode == PrecisionMode.HighPrecision;
            set => this.UpdateModelProperty<PrecisionMode>(
                                                   originalValue: this.OriginalModel.PrecisionMode,
                                                   currentValue: this.CurrentModel.PrecisionMode,
                                                   newValue: value ? PrecisionMode.HighPrecision : PrecisionMode.Disabled,
                                                   modelUpdater: (newValue) => this.CurrentModel.PrecisionMode = newValue,
                                                   propertyName: nameof(this.IsHighPrecisionModeEnabled));
        }

        public LlpScanRates[] AvailableScanRates => this.CurrentModel.AvailableScanRates;
        public LlpScanDensities[] AvailableScanDensities => this.CurrentModel.AvailableScanDensities;

        /// <summary>
        /// The minimum window sizes come from LlpManager and may change with the preview, so the
        /// preview callbacks below re-notify them.
        /// </summary>
        public double WindowMinWidth => this.LlpManager.PrecisionWindowMinWidth;
        public double WindowMinHeight => this.LlpManager.PrecisionWindowMinHeight;
        
        /// <summary>
        /// Exposes the device-side PrecisionWindow as a WPF Rect, converting in both directions
        /// through LlpManager.
        /// </summary>
        public Rect Window
        {
            get => this.LlpManager.ConvertFrom(this.CurrentModel.PrecisionWindow);
            set
            {
                // The coordinate comparer means that a new Rect with the same four edges does not
                // count as a change. Only a real change goes on to push the window to the device.
                if (this.UpdateModelProperty<PrecisionWindow>(
                                                       originalValue: this.OriginalModel.PrecisionWindow,
                                                       currentValue: this.CurrentModel.PrecisionWindow,
                                                       newValue: this.LlpManager.ConvertFrom(value),
                                                       modelUpdater: (newValue) => this.CurrentModel.PrecisionWindow = newValue,
                                                       propertyName: nameof(this.Window),
                                                       comparer: new PrecisionWindowComparer()))
                {
                    this.OnWindowChanged();
                }
            }
        }
 
        /// <summary>
        /// Windowing controls are shown only for three specific device types. On every other type,
        /// IsWindowSelectionEnabled is false regardless of mode.
        /// </summary>
        public bool IsWindowingVisible
        {
            get
            {
                return this.DeviceManager.DeviceType == GarroDexModel.EdgeV2 ||
                       this.DeviceManager.DeviceType == GarroDexModel.EdgeV3 ||
                       this.DeviceManager.DeviceType == GarroDexModel.PlatinumV2;
            }
        }

        /// <summary>
        /// For example, on an EdgeV2 with PrecisionMode HighPrecision this is true, and with
        /// Disabled it is false. On any device type outside the three listed, it is always false.
        /// </summary>
        public bool IsWindowSelectionEnabled
        {
            get
            {
                return this.IsWindowingVisible && (this.IsWindowingEnabled || this.IsHighPrecisionModeEnabled);
            }
        }

        /// <summary>
        /// Shares PrecisionMode with high precision: true means Windowed, and setting false writes
        /// Disabled.
        /// </summary>
        public bool IsWindowingEnabled
        {
            get => this.CurrentModel.PrecisionMode == PrecisionMode.Windowed;
            set => this.UpdateModelProperty<PrecisionMode>(
                originalValue: this.OriginalModel.PrecisionMode,
                currentValue: this.CurrentModel.PrecisionMode,
                newValue: value ? PrecisionMode.Windowed : PrecisionMode.Disabled,
                modelUpdater: (newValue) => this.CurrentModel.PrecisionMode = newValue,
                propertyName: nameof(this.IsWindowingEnabled));
        }

        /// <summary>
        /// True only when the model's probe type is the color variant.
        /// </summary>
        public bool IsColorLlp => this.CurrentModel.Type == ProbeType.LaserLineV6Color;

        public bool IsColorAvailable => this.LlpManager.IsColorAvailable;

        /// <summary>
        /// Both conditions must hold. For example, Mode Color with IsColorAvailable false reads
        /// false, while Mode Grayscale reads false regardless of availability. Setting false writes
        /// Grayscale.
        /// </summary>
        public bool IsColorEnabled
        {
            get => this.IsColorAvailable && this.CurrentModel.Mode != VelnonorLaserLineProbeMode.Grayscale;
            private set => this.UpdateModelProperty(
                originalValue: this.OriginalModel.Mode,
                currentValue: this.CurrentModel.Mode,
                newValue: value ? VelnonorLaserLineProbeMode.Color : VelnonorLaserLineProbeMode.Grayscale,
                modelUpdater: (newValue) => this.CurrentModel.Mode = newValue,
                propertyName: nameof(this.IsColorEnabled));
        }

        /// <summary>
        /// Checks the same Mode field as IsColorEnabled but ignores color availability. Setting
        /// false writes Color.
        /// </summary>
        public bool IsGrayscaleEnabled
        {
            get => this.CurrentModel.Mode == VelnonorLaserLineProbeMode.Grayscale;
            private set => this.UpdateModelProperty(
                originalValue: this.OriginalModel.Mode,
                currentValue: this.CurrentModel.Mode,
                newValue: value ? VelnonorLaserLineProbeMode.Grayscale : VelnonorLaserLineProbeMode.Color,
                modelUpdater: (newValue) => this.CurrentModel.Mode = newValue,
                propertyName: nameof(this.IsGrayscaleEnabled));
        }

        public bool IsLedEnabled
        {
            get => this.CurrentModel.LedEnabled;
            private set => this.UpdateModelProperty(
                originalValue: this.OriginalModel.LedEnabled, 
                currentValue: this.CurrentModel.LedEnabled, 
                newValue: value, 
                modelUpdater: (newValue) => this.CurrentModel.LedEnabled = newValue, 
                propertyName: nameof(this.IsLedEnabled));
        }

        /// <summary>
        /// Lists every value of the enum each time it is read, in the order of the underlying
        /// values.
        /// </summary>
        public ColorAlgorithm[] ColorAlgorithms => (ColorAlgorithm[])Enum.GetValues(typeof(ColorAlgorithm));

        public ColorAlgorithm SelectedColorAlgorithm
        {
            get => this.CurrentModel.ColorAlgorithm;
            private set => this.UpdateModelProperty(
                originalValue: this.OriginalModel.ColorAlgorithm,
                currentValue: this.CurrentModel.ColorAlgorithm,
                newValue: value,
                modelUpdater: (newValue) => this.CurrentModel.ColorAlgorithm = newValue,
                propertyName: nameof(this.SelectedColorAlgorithm));
        }

        /// <summary>
        /// Fixed exposure enables only the exposure slider. Auto exposure enables the brightness
        /// and maximum-auto-exposure sliders instead, so exactly one group is active for these two
        /// algorithms.
        /// </summary>
        public bool IsColorExposureEnabled
        {
            get
            {
                return this.SelectedColorAlgorithm == ColorAlgorithm.FixedExposure;
            }
        }

        public bool IsColorBrightnessEnabled
        {
            get
            {
                return this.SelectedColorAlgorithm == ColorAlgorithm.AutoExposure;
            }
        }
        public bool IsColorMaxAutoExposureEnabled
        {
            get
            {
                return this.SelectedColorAlgorithm == ColorAlgorithm.AutoExposure;
            }
        }

        /// <summary>
        /// Stored as int although the command delivers double. The Set… methods cast by truncation
        /// before assigning.
        /// </summary>
        public int ColorExposure
        {
            get => this.CurrentModel.ColorExposure;
            private set => this.UpdateModelProperty(
                originalValue: this.OriginalModel.ColorExposure,
                currentValue: this.CurrentModel.ColorExposure,
                newValue: value,
                modelUpdater: (newValue) => this.CurrentModel.ColorExposure = newValue,
                propertyName: nameof(this.ColorExposure));
        }
        public int ColorBrightness
        {
            get => this.CurrentModel.ColorBrightness;
            private set => this.UpdateModelProperty(
                originalValue: this.OriginalModel.ColorBrightness,
                currentValue: this.CurrentModel.ColorBrightness,
                newValue: value,
                modelUpdater: (newValue) => this.CurrentModel.ColorBrightness = newValue,
                propertyName: nameof(this.ColorBrightness));
        }

        public int ColorMaxAutoExposure
        {
            get => this.CurrentModel.ColorMaxAutoExposure;
            private set => this.UpdateModelProperty(
                originalValue: this.OriginalModel.ColorMaxAutoExposure,
                currentValue: this.CurrentModel.ColorMaxAutoExposure,
                newValue: value,
                modelUpdater: (newValue) => this.CurrentModel.ColorMaxAutoExposure = newValue,
                propertyName: nameof(this.ColorMaxAutoExposure));
        }

        public int ColorMaxGain
        {
            get => this.CurrentModel.ColorMaxGain;
            private set => this.UpdateModelProperty(
                originalValue: this.OriginalModel.ColorMaxGain,
                currentValue: this.CurrentModel.ColorMaxGain,
                newValue: value,
                modelUpdater: (newValue) => this.CurrentModel.ColorMaxGain = newValue,
                propertyName: nameof(this.ColorMaxGain));
        }

        /// <summary>
        /// Slider bounds come from LlpManager, except the brightness maximum.
        /// </summary>
        public int MinColorExposure => LlpManager.MinColorExposure;
        public int MaxColorExposure => LlpManager.MaxColorExposure;
        public int MinColorBrightness => LlpManager.MinColorBrightness;
        /// <summary>
        /// Brightness is capped by the current maximum auto exposure. For example, with
        /// ColorMaxAutoExposure at 200 the brightness slider tops out at 200, which is why
        /// SetColorMaxAutoExposure re-notifies this property.
        /// </summary>
        public int MaxColorBrightness => this.ColorMaxAutoExposure;
        public int MinColorMaxAutoExposure => LlpManager.MinColorMaxAutoExposure;
        public int MaxColorMaxAutoExposure => LlpManager.MaxColorMaxAutoExposure;
        public int MinColorMaxGain => LlpManager.MinColorMaxGain;
        public int MaxColorMaxGain => LlpManager.MaxColorMaxGain;

        /// <summary>
        /// Created once in the constructor; Dispose clears these references.
        /// </summary>
        public RelayCommand<bool> HighPrecisionModeChangedCommand { get; private set; }
        public RelayCommand<bool> IsWindowingEnabledChangedCommand { get; private set; }
        public RelayCommand<bool> RangeFinderLaserOnOffChangedCommand { get; private set; }
        public RelayCommand<bool> IsColorEnabledChangedCommand { get; private set; }
        public RelayCommand<bool> IsGrayscaleEnabledChangedCommand { get; private set; }
        public RelayCommand<bool> IsLedEnabledChangedCommand { get; private set; }
        public RelayCommand<double> ColorExposureChangedCommand { get; private set; }
        public RelayCommand<double> ColorMaxAutoExposureChangedCommand { get; private set; }
        public RelayCommand<double> ColorBrightnessChangedCommand { get; private set; }
        public RelayCommand<ColorAlgorithm> SelectedColorAlgorithmChangedCommand { get; private set; }
        public RelayCommand<double> ColorMaxGainChangedCommand { get; private set; }

        /// <summary>
        /// Assigns through the Window setter, so a changed window is pushed to the device and
        /// windowing is switched on if it was off.
        /// </summary>
        public void MaximizeWindow()
        {
            var maxWindow = this.LlpManager.GetMaxPrecisionWindow();
            this.Window = this.LlpManager.ConvertFrom(maxWindow);
        }

        /// <summary>
        /// Runs the steps in sequence. Each step catches and prompts its own errors, so a failure
        /// in one step does not stop the ones after it.
        /// </summary>
        public async Task RestoreColorDefaults()
        {
            await this.EnableGrayscale(false);
            await this.EnableLed(true);

            // Only the values that the currently selected algorithm uses are reset; the algorithm
            // itself is left as it is.
            if (this.SelectedColorAlgorithm == ColorAlgorithm.FixedExposure)
            {
                await this.SetColorExposure(this.LlpManager.DefaultColorExposure);
            }
            else
            {
                // Maximum auto exposure is set before brightness, so MaxColorBrightness already
                // reflects the new cap when the brightness default is applied.
                await this.SetColorMaxAutoExposure(this.LlpManager.DefaultColorMaxAutoExposure);
                await this.SetColorBrightness(this.LlpManager.DefaultColorBrightness);
            }

            await this.SetColorMaxGainExposure(this.LlpManager.DefaultColorMaxGain);
        }

        /// <summary>
        /// The window bounds and limits depend on the preview, so bindings re-read them when
        /// preview loading starts.
        /// </summary>
        protected override void OnLoadingPreviewImagesStarted()
        {
            this.NotifyOfPropertyChange(nameof(this.WindowMinWidth));
            this.NotifyOfPropertyChange(nameof(this.WindowMinHeight));
            this.NotifyOfPropertyChange(nameof(this.Window));
        }

        protected override void OnPreviewAreaChanged()
        {
            this.NotifyOfPropertyChange(nameof(this.WindowMinWidth));
            this.NotifyOfPropertyChange(nameof(this.WindowMinHeight));
            this.NotifyOfPropertyChange(nameof(this.Window));
        }

        /// <summary>
        /// Builds the settings list and fills it with this view model's choices and current flags.
        /// It must be done before LoadData, which receives the probe type, the custom setting and
        /// the edit state.
        /// </summary>
        protected override async Task<bool> LoadSettingsViewModel()
        {
            this.SettingsViewModel = this.ViewModelFactory.GetInstance<LlpSettingsListViewModel, ILlpSettingsListViewModel>();
            this.SettingsViewModel.AvailableAlgorithms = this.AvailableAlgorithms;
            this.SettingsViewModel.AvailableScanDensities = this.AvailableScanDensities;
            this.SettingsViewModel.AvailableScanRates = this.AvailableScanRates;
            this.SettingsViewModel.LlpManager = this.LlpManager;
            this.SettingsViewModel.IsColorEnabled = this.IsColorEnabled;
            this.SettingsViewModel.IsWindowingEnabled = this.IsWindowingEnabled;
            this.SettingsViewModel.IsHighPrecisionModeEnabled = this.IsHighPrecisionModeEnabled;

            // When loading fails, false is returned without the refresh below.
            if (!await this.SettingsViewModel.LoadData((ProbLlpType)this.CurrentModel.Type, this.CustomSetting, this.IsEditable))
                return false;

            // An empty property name tells WPF bindings that every property changed, so the whole
            // view re-reads the model.
            this.NotifyOfPropertyChange(string.Empty);
            
            return true;
        }

        /// <summary>
        /// The base handling runs first; the two live readings are then re-announced so they are
        /// read again from InformationModel.
        /// </summary>
        protected override void DeviceManagerOnLlpScanArmUpdate(object sender, Core.Interfaces.EventArgs<ILaserLineProbeUpdate> e)
        {
            base.DeviceManagerOnLlpScanArmUpdate(sender, e);
            
            this.NotifyOfPropertyChange(() => this.DynamicExposure);
            this.NotifyOfPropertyChange(() => this.Saturation);
        }

        /// <summary>
        /// Reads the window the device actually applied and stores it in the model under the Window
        /// name, so the binding refreshes. Unlike the Window setter, this does not call
        /// OnWindowChanged, so the value is not sent back to the device.
        /// </summary>
        private async Task ReloadPrecisionWindow()
        {
            var window = await this.LlpManager.GetPrecisionWindow();
            this.UpdateModelProperty(
                originalValue: this.OriginalModel.PrecisionWindow,
                currentValue: this.CurrentModel.PrecisionWindow,
                newValue: window,
                modelUpdater: (newValue) => this.CurrentModel.PrecisionWindow = newValue,
                propertyName: nameof(this.Window),
                comparer: new PrecisionWindowComparer());
        }

        /// <summary>
        /// Device first, model second: the model flag changes only after SetPrecisionMode succeeds.
        /// </summary>
        private async void EnableHighPrecisionMode(bool enabled)
        {
            if (this.IsHighPrecisionModeEnabled == enabled)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();
            
            try
            {
                // High precision is sent without a window; the device's own window is read back
                // afterwards.
                await this.LlpManager.SetPrecisionMode(enabled ? PrecisionMode.HighPrecision : PrecisionMode.Disabled, null);

                if (enabled)
                {
                    // After enabling, the window is re-read because the device may have chosen or
                    // adjusted it.
                    await this.ReloadPrecisionWindow();
                }

                this.IsHighPrecisionModeEnabled = enabled;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                // The model was not changed, so re-notifying makes the bound toggle return to the
                // old value.
                this.NotifyOfPropertyChange(nameof(this.IsHighPrecisionModeEnabled));
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }
        
        /// <summary>
        /// Same flow as EnableHighPrecisionMode, except that enabling sends the model's current
        /// window along with the mode.
        /// </summary>
        private async void EnableWindowing(bool enabled)
        {
            if (this.IsWindowingEnabled == enabled)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();
            
            try
            {
                // When disabling, null is sent in place of a window.
                await this.LlpManager.SetPrecisionMode(enabled ? PrecisionMode.Windowed : PrecisionMode.Disabled, enabled ? this.CurrentModel.PrecisionWindow : null);

                if (enabled)
                {
                    await this.ReloadPrecisionWindow();
                }

                this.IsWindowingEnabled = enabled;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                this.NotifyOfPropertyChange(nameof(this.IsWindowingEnabled));
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Calls the device first and updates the model only on success. On failure the toggle is
        /// reverted by re-notifying.
        /// </summary>
        private async void EnableRangeFinderLaser(bool enabled)
        {
            if (this.RangeFinderLaserOnOff == enabled)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();
            
            try
            {
                await this.LlpManager.SetLlpRangeFinderLaser(enabled);
                this.RangeFinderLaserOnOff = enabled;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                this.NotifyOfPropertyChange(() => this.RangeFinderLaserOnOff);
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Turning color off sends Disabled to the device, while the IsColorEnabled setter records
        /// Grayscale in the model.
        /// </summary>
        private async void EnableColor(bool enabled)
        {
            if (this.IsColorEnabled == enabled)
                return;
            
            this.BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await this.LlpManager.SetColorMode(enabled ? VelnonorLaserLineProbeMode.Color : VelnonorLaserLineProbeMode.Disabled);

                this.IsColorEnabled = enabled;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                this.NotifyOfPropertyChange(() => this.IsColorEnabled);
            }
            finally
            {
                // Runs on success and on failure, because grayscale is read from the same Mode
                // field that may or may not have changed.
                this.NotifyOfPropertyChange(() => this.IsGrayscaleEnabled);
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Returns Task, not void, so RestoreColorDefaults can await it before moving on.
        /// </summary>
        private async Task EnableGrayscale(bool enabled)
        {
            if (this.IsGrayscaleEnabled == enabled)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();
            
            try
            {
                await this.LlpManager.SetColorMode(enabled ? VelnonorLaserLineProbeMode.Grayscale : VelnonorLaserLineProbeMode.Color);
                this.IsGrayscaleEnabled = enabled;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
            }
            finally
            {
                // Both views of Mode are re-announced whatever the outcome, which also reverts the
                // toggles after a failed device call.
                this.NotifyOfPropertyChange(() => this.IsGrayscaleEnabled);
                this.NotifyOfPropertyChange(() => this.IsColorEnabled);
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Awaitable for the same reason as EnableGrayscale. It follows the same device-then-model
        /// order.
        /// </summary>
        private async Task EnableLed(bool enabled)
        {
            if (this.IsLedEnabled == enabled)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await this.LlpManager.SetLed(enabled);
                this.IsLedEnabled = enabled;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                this.NotifyOfPropertyChange(() => this.IsLedEnabled);
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// The algorithm change re-notifies the dependent enable flags through the PropertyChanged
        /// handler once the model is updated.
        /// </summary>
        private async Task SelectColorAlgorithm(ColorAlgorithm value)
        {
            if (this.SelectedColorAlgorithm == value)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await this.LlpManager.SetColorAlgorithm(value);
                this.SelectedColorAlgorithm = value;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                this.NotifyOfPropertyChange(() => this.SelectedColorAlgorithm);
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// The equality check uses the truncated value. For example, if ColorExposure is 12 and the
        /// slider sends 12.7, (int)12.7 is 12, so no device call is made.
        /// </summary>
        private async Task SetColorExposure(double value)
        {
            if (this.ColorExposure == (int)value)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await this.LlpManager.SetColorExposure((int)value);
                this.ColorExposure = (int)value;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                this.NotifyOfPropertyChange(() => this.ColorExposure);
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async Task SetColorMaxAutoExposure(double value)
        {
            if (this.ColorMaxAutoExposure == (int)value)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await this.LlpManager.SetColorMaxAutoExposure((int)value);
                this.ColorMaxAutoExposure = (int)value;
                // Brightness's upper bound is this value, so the slider limit is refreshed right
                // after the model changes.
                this.NotifyOfPropertyChange(nameof(this.MaxColorBrightness));
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                this.NotifyOfPropertyChange(() => this.ColorMaxAutoExposure);
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async Task SetColorBrightness(double value)
        {
            if (this.ColorBrightness == (int)value)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await this.LlpManager.SetColorBrightness((int)value);
                this.ColorBrightness = (int)value;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                this.NotifyOfPropertyChange(() => this.ColorBrightness);
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async Task SetColorMaxGainExposure(double value)
        {
            if (this.ColorMaxGain == (int)value)
                return;

            this.BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await this.LlpManager.SetColorMaxGain((int)value);
                this.ColorMaxGain = (int)value;
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                this.NotifyOfPropertyChange(() => this.ColorMaxGain);
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }
        /// <summary>
        /// Called from the Window setter after the model already holds the new window. It then
        /// pushes that window to the device.
        /// </summary>
        private async void OnWindowChanged()
        {
            this.BusyIndicatorService.ShowBusyIndicator();

            try
            {
                // If windowing is off, the window is delivered by turning windowing on, which
                // sends CurrentModel.PrecisionWindow with the Windowed mode.
                if (!this.IsWindowingEnabled)
                {
                    // EnableWindowing is async void and is not awaited. It runs up to its first
                    // await and then returns here, so this method's finally hides its indicator
                    // while EnableWindowing still holds its own.
                    this.EnableWindowing(true);
                    return;
                }

                // This method is async void, so the exception should be caught and handled and not propagated
                await this.LlpManager.SetPrecisionMode(PrecisionMode.Windowed, this.CurrentModel.PrecisionWindow);
            }
            catch (Exception ex)
            {
                this.PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
            }
            finally
            {
                this.BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Drops command references when disposing explicitly, then always defers to the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.HighPrecisionModeChangedCommand = null;
                this.IsWindowingEnabledChangedCommand = null;
                this.RangeFinderLaserOnOffChangedCommand = null;
                this.IsColorEnabledChangedCommand = null;
                this.IsGrayscaleEnabledChangedCommand = null;
                this.IsLedEnabledChangedCommand = null;
                this.ColorExposureChangedCommand = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Value equality for precision windows by their four edges, used by the Window setter and
        /// by ReloadPrecisionWindow.
        /// </summary>
        private class PrecisionWindowComparer : IEqualityComparer<PrecisionWindow>
        {
            public bool Equals(PrecisionWindow x, PrecisionWindow y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (ReferenceEquals(x, null))
                {
                    return false;
                }

                if (ReferenceEquals(y, null))
                {
                    return false;
                }

                // Instances of different runtime types are unequal even when their edges match.
                if (x.GetType() != y.GetType())
                {
                    return false;
                }

                return x.Left == y.Left && x.Top == y.Top && x.Right == y.Right && x.Bottom == y.Bottom;
            }

            /// <summary>
            /// Combines the edges with multiply-by-397 and XOR. For example, edges 1, 2, 3, 4 give
            /// 397^2=399, then 158403^3=158400, then 62884800^4=62884804. unchecked lets the
            /// multiplication wrap around instead of throwing on overflow.
            /// </summary>
            public int GetHashCode(PrecisionWindow obj)
            {
                unchecked
                {
                    var hashCode = obj.Left;
                    hashCode = (hashCode * 397) ^ obj.Top;
                    hashCode = (hashCode * 397) ^ obj.Right;
                    hashCode = (hashCode * 397) ^ obj.Bottom;
                    return hashCode;
                }
            }
        }
    }
}
