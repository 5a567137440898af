/*
 * Presents one laser-line probe settings page and pushes each edit to the device before it is
 * accepted into the bound data model. The view binds to the wrapper properties, which read
 * `CurrentModel`. It changes values through the relay commands. Each command handler skips
 * unchanged input and shows the busy indicator. It then awaits the matching `LlpManager` call, and
 * only after that call returns does it write the model through the property setter and raise
 * `OnSettingPropertyChanged`. A failed device call shows an error prompt and re-raises the
 * property so the view re-reads the unchanged model value. Read-only properties expose capability
 * flags and slider bounds taken from `LlpManager` or fixed in code.
 */
namespace GarroDex.Presentation.ViewModels.Probe
{
    using System;

    using AutoMapper;

    using Caliburn.Micro;

    using DataModels.Probe;
    using DataModels.Prompts;

    using Core.Patterns;
    using Core.Services;

    using Interfaces;

    using Properties;

    using Services;

    using GarroDexModel = GarroDex.Interfaces.GarroDexModel;

    /// <summary>
    /// Settings page bound to `LlpV6SettingModel`. `CurrentModel`, `OriginalModel`, `LlpManager`,
    /// the prompt manager and the busy indicator all come from the generic base.
    /// </summary>
    public sealed class LlpV6SettingViewModel : LlpBaseSettingViewModel<LlpV6SettingModel>
    {
        #region Fields

        /// <summary>
        /// Used only by `IsAngularFilterVisible` to decide, by device type, whether the angular
        /// filter is shown.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        #endregion

        #region Constructor

        public LlpV6SettingViewModel(
            IValidationManager validationManager,
            IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService,
            IEventAggregator eventAggregator,
            IDeviceManager deviceManager)
            : base(validationManager, promptManager, busyIndicatorService, eventAggregator)
        {
            _deviceManager = deviceManager;
            // Each command has one typed parameter. Slider-driven commands take a double, and
            // their handlers convert it to the model's int where needed.
            MovementFilterChangedCommand = new RelayCommand<bool>(OnMovementFilterChangedCommandExecuted);
            MovementFilterValueChangedCommand = new RelayCommand<double>(OnMovementFilterValueChangedCommandExecuted);
            ScanRatesIdChangedCommand = new RelayCommand<LlpScanRates>(OnScanRatesIdChangedCommandExecuted);
            ScanDensityIdChangedCommand = new RelayCommand<LlpScanDensities>(OnScanDensityIdChangedCommandExecuted);
            ReflectionFilterChangedCommand = new RelayCommand<bool>(OnReflectionFilterChangedCommandExecuted);
            ReflectionFilterValueChangedCommand = new RelayCommand<double>(OnReflectionFilterValueChangedCommandExecuted);
            AngularFilterChangedCommand = new RelayCommand<double>(OnAngularFilterValueChangedCommandExecuted);
            HighDensityChangedCommand = new RelayCommand<bool>(HighDensityChangedCommandExecuted);
            MaxScanRateChangedCommand = new RelayCommand<double>(OnMaxScanRateChangedCommandExecuted);
            DarkAndShinyModeChangedCommand = new RelayCommand<bool>(OnDarkAndShinyModeChangedCommandExecuted);

            // Recomputes dependent read-only properties. They have no setters of their own, so
            // without these extra notifications bound controls would keep showing stale enabled
            // states and limits.
            PropertyChanged += (sender, args) =>
            {
                // Colour, windowing and high-precision mode all feed the two enable rules below,
                // so a change to any of them refreshes both.
                if (args.PropertyName.Equals("IsColorEnabled") ||
                    args.PropertyName.Equals("IsWindowingEnabled") ||
                    args.PropertyName.Equals("IsHighPrecisionModeEnabled"))
                {
                    NotifyOfPropertyChange("IsScanDensityEnabled");
                    NotifyOfPropertyChange("IsHighDensityEnabled");
                }

                // Exposure limits are re-raised when the algorithm choice changes, since they are
                // read from `LlpManager` at each get.
                if (args.PropertyName.Equals("AlgorithmsId"))
                {
                    NotifyOfPropertyChange("MinExposure");
                    NotifyOfPropertyChange("MaxExposure");
                }
                // A new model or a high-density toggle changes the result of
                // `IsScanDensityEnabled` but not `IsHighDensityEnabled`, so only the first is
                // raised.
                if (args.PropertyName.Equals("CurrentModel") ||
                    args.PropertyName.Equals("HighDensity"))
                {
                    NotifyOfPropertyChange("IsScanDensityEnabled");
                }
            };
        }
        #endregion

        #region Properties

        /// <summary>
        /// True only for the four V7 probe types listed, compared against `LlpManager.ProbeType` on
        /// every read.
        /// </summary>
        public bool IsClr
        {
            get
            {
                return LlpManager.ProbeType == ProbeType.LaserLineV7R
                    || LlpManager.ProbeType == ProbeType.LaserLineV7P
                    || LlpManager.ProbeType == ProbeType.LaserLineV7S
                    || LlpManager.ProbeType == ProbeType.LaserLineV7E;
            }
        }

        public bool MovementFilter
        {
            get { return CurrentModel.MovementFilter; }
            set
            {
                // Each wrapper setter passes the original value, the current value, the incoming
                // value, a writer lambda and its own property name to `UpdateModelProperty`. The
                // model field is written only through that lambda.
                UpdateModelProperty(
                    OriginalModel.MovementFilter,
                    CurrentModel.MovementFilter,
                    value,
                    newValue => { CurrentModel.MovementFilter = newValue; },
                    "MovementFilter");
            }
        }

        public double MovementFilterValue
        {
            get { return CurrentModel.MovementFilterValue; }
            set
            {
                UpdateModelProperty(
                    OriginalModel.MovementFilterValue,
                    CurrentModel.MovementFilterValue,
                    value,
                    newValue => { CurrentModel.MovementFilterValue = newValue; },
                    "MovementFilterValue");
            }
        }

        public bool ReflectionFilter
        {
            get { return CurrentModel.ReflectionFilter; }
            set
            {
                UpdateModelProperty(
                    OriginalModel.ReflectionFilter,
                    CurrentModel.ReflectionFilter,
                    value,
                    newValue => { CurrentModel.ReflectionFilter = newValue; },
                    "ReflectionFilter");
            }
        }

        /// <summary>
        /// Stored as int, while its command receives a double from the view. The handler truncates
        /// before it compares or writes.
        /// </summary>
        public int ReflectionFilterValue
        {
            get { return CurrentModel.ReflectionFilterValue; }
            set
            {
                UpdateModelProperty(
                    OriginalModel.ReflectionFilterValue,
                    CurrentModel.ReflectionFilterValue,
                    value,
                    newValue => { CurrentModel.ReflectionFilterValue = newValue; },
                    "ReflectionFilterValue");
            }
        }

        public int AngularFilter
        {
            get { return CurrentModel.AngularFilter; }
            set
            {
                UpdateModelProperty(
                    OriginalModel.AngularFilter,
                    CurrentModel.AngularFilter,
                    value,
                    newValue => { CurrentModel.AngularFilter = newValue; },
                    "AngularFilter");
            }
        }

        /// <summary>
        /// The view-facing name differs from the model field `HighDensityOn`. The string
        /// "HighDensity" passed here is the one the constructor's change handler listens for.
        /// </summary>
        public bool HighDensity
        {
            get { return CurrentModel.HighDensityOn; }
            set
            {
                UpdateModelProperty(
                    OriginalModel.HighDensityOn,
                    CurrentModel.HighDensityOn,
                    value,
                    newValue => { CurrentModel.HighDensityOn = newValue; },
                    "HighDensity");
            }
        }

        public LlpScanRates ScanRatesId
        {
            get { return CurrentModel.ScanRatesId; }
            set
            {
                UpdateModelProperty(
                    OriginalModel.ScanRatesId,
                    CurrentModel.ScanRatesId,
                    value,
                    newValue => { CurrentModel.ScanRatesId = newValue; },
                    "ScanRatesId");
            }
        }

        public LlpScanDensities ScanDensityId
        {
            get { return CurrentModel.ScanDensityId; }
            set
            {
                UpdateModelProperty(
                    OriginalModel.ScanDensityId,
                    CurrentModel.ScanDensityId,
                    value,
                    newValue => { CurrentModel.ScanDensityId = newValue; },
                    "ScanDensityId");
            }
        }

        /// <summary>
        /// Private setter: the value changes only through `OnMaxScanRateChangedCommandExecuted`,
        /// after the device has accepted it.
        /// </summary>
        public int MaxScanRate
        {
            private set
            {
                UpdateModelProperty(
                    OriginalModel.MaxScanRate,
                    CurrentModel.MaxScanRate,
                    value,
                    newValue => { CurrentModel.MaxScanRate = newValue; },
                    "MaxScanRate");
            }
            get { return CurrentModel.MaxScanRate; }
        }

        /// <summary>
        /// Private setter, as with `MaxScanRate`: it is written only after `SetDarkAndShinyMode`
        /// succeeds.
        /// </summary>
        public bool DarkAndShinyMode
        {
            private set
            {
                UpdateModelProperty(
                    OriginalModel.DarkAndShinyMode,
                    CurrentModel.DarkAndShinyMode,
                    value,
                    newValue => { CurrentModel.DarkAndShinyMode = newValue; },
                    "DarkAndShinyMode");
            }
            get { return CurrentModel.DarkAndShinyMode; }
        }

        public bool IsScanDensityEnabled
        {
            get
            {
                // Colour mode overrides every other rule and always disables scan density.
                if (IsColorEnabled)
                    return false;

                // The null check comes first so that the `HighDensity` getter, which dereferences
                // `CurrentModel`, is never reached without a model. Example: colour off, high
                // density supported, windowing off, precision off, `HighDensity` on gives false;
                // turn `HighDensity` off and it becomes true.
                return CurrentModel == null || !LlpManager.HighDensitySupported
                    || IsWindowingEnabled || IsHighPrecisionModeEnabled || !HighDensity;
            }
        }

        public bool IsHighDensityEnabled
        {
            // High density can be toggled only when none of colour, windowing or high-precision
            // mode is on.
            get { return !IsColorEnabled && !IsWindowingEnabled && !IsHighPrecisionModeEnabled; }
        }

        public bool IsHighDensitySupported
        {
            get { return LlpManager.HighDensitySupported; }
        }

        public bool IsMaxScanRateSupported
        {
            get { return LlpManager.MaxScanRateSupported; }
        }

        public int MinMaxScanRate
        {
            get { return LlpManager.MinMaxScanRate; }
        }

        public int MaxMaxScanRate
        {
            get { return LlpManager.MaxMaxScanRate; }
        }

        public int MaxScanRateIncrement
        {
            get { return LlpManager.MaxScanRateIncrement; }
        }

        public int MinExposure
        {
            get { return LlpManager.MinExposure; }
        }

        public int MaxExposure
        {
            get { return LlpManager.MaxExposure; }
        }

        /// <summary>
        /// Bounds are exposed as strings for the view. `LoadDefaultValues` parses the lower one, so
        /// it must stay a valid integer.
        /// </summary>
        public string ReflectionFilterLowerBoundStr
        {
            get { return "0"; }
        }

        public string ReflectionFilterUpperBoundStr
        {
            get { return "1000"; }
        }

        /// <summary>
        /// Despite the name, these two return doubles. The lower one is also the default movement
        /// filter value.
        /// </summary>
        public double MovementFilterLowerBoundStr
        {
            get { return 0; }
        }

        public double MovementFilterUpperBoundStr
        {
            get { return 2147.0; }
        }

        /// <summary>
        /// Shows the angular filter only for the three device kinds named here. All other device
        /// types hide it.
        /// </summary>
        public bool IsAngularFilterVisible
        {
            get { return _deviceManager.DeviceType is GarroDexModel.PrimeGage 
                || _deviceManager.DeviceType is GarroDexModel.EdgeGage 
                || _deviceManager.DeviceType is GarroDexModel.Gage2; 
            }
        }
        
        /// <summary>
        /// Fixed slider range 10 to 80 for the angular filter threshold. The handler truncates the
        /// slider's double to int.
        /// </summary>
        public double AngularFilterLowerBound { get { return 10.0; } }

        public double AngularFilterUpperBound { get { return 80.0; } }

        public bool IsDarkAndShinyModeSupported
        {
            get { return LlpManager.DarkAndShinyModeSupported; }
        }
        #endregion Properties
        #region Commands

        public RelayCommand<bool> MovementFilterChangedCommand { get; set; }

        public RelayCommand<double> MovementFilterValueChangedCommand { get; set; }

        public RelayCommand<LlpScanRates> ScanRatesIdChangedCommand { get; set; }

        public RelayCommand<LlpScanDensities> ScanDensityIdChangedCommand { get; set; }

        public RelayCommand<bool> ReflectionFilterChangedCommand { get; set; }

        public RelayCommand<double> ReflectionFilterValueChangedCommand { get; set; }

        public RelayCommand<double> AngularFilterChangedCommand { get; }

        public RelayCommand<bool> HighDensityChangedCommand { get; set; }

        public RelayCommand<double> MaxScanRateChangedCommand { get; set; }

        public RelayCommand<bool> DarkAndShinyModeChangedCommand { get; set; }
        #endregion

        #region LlpBaseSettingViewModel<LlpV6SettingModel>

        /// <summary>
        /// Fills a fresh model with starting values: exposure at `LlpManager`'s current minimum,
        /// movement filter at 0.0, and reflection filter at `int.Parse("0")`, which is 0.
        /// </summary>
        protected override void LoadDefaultValues(LlpV6SettingModel dataModel)
        {
            dataModel.Exposure = MinExposure;
            dataModel.MovementFilterValue = MovementFilterLowerBoundStr;
            dataModel.ReflectionFilterValue = int.Parse(ReflectionFilterLowerBoundStr);
        }

        #endregion

        #region Command actions

        /// <summary>
        /// Pattern shared by every handler below. The handler returns early on an unchanged value
        /// and shows the busy indicator. It awaits the device call and writes the model only after
        /// it returns. On exception it prompts and re-notifies so the control snaps back. `async
        /// void` is needed for the command delegate, and the try/catch keeps device errors from
        /// escaping it.
        /// </summary>
        private async void OnMovementFilterChangedCommandExecuted(bool movementFilterNewValue)
        {
            // Skips the device round trip when the view reports the value already held, for
            // example when a binding echoes the current state.
            if (MovementFilter == movementFilterNewValue)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // The device is updated first. If this throws, the model is never written and
                // keeps its old value.
                await LlpManager.SetLlpMovementFilterOn(movementFilterNewValue);
                MovementFilter = movementFilterNewValue;
                this.OnSettingPropertyChanged(() => MovementFilter);
            }
            catch (Exception exception)
            {
                // The exception message goes straight to the user. The notification then makes the
                // bound toggle re-read `CurrentModel`, undoing the user's click in the view.
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => MovementFilter);
            }
            finally
            {
                // Runs on success, failure and exception alike, so the busy indicator is never
                // left showing.
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async void OnMovementFilterValueChangedCommandExecuted(double movementFilterValueNewValue)
        {
            if (MovementFilterValue == movementFilterValueNewValue)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Passes the slider's double unchanged. The model keeps movement filter values as
                // double, with no rounding.
                await LlpManager.SetLlpMovementFilterValue(movementFilterValueNewValue);
                MovementFilterValue = movementFilterValueNewValue;
                this.OnSettingPropertyChanged(() => MovementFilterValue);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => MovementFilterValue);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async void OnScanRatesIdChangedCommandExecuted(LlpScanRates scanRatesIdNewValue)
        {
            if (ScanRatesId == scanRatesIdNewValue)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // The enum value is sent as-is. No range check happens here beyond the equality
                // skip.
                await LlpManager.SetLlpScanRate(scanRatesIdNewValue);
                ScanRatesId = scanRatesIdNewValue;
                this.OnSettingPropertyChanged(() => ScanRatesId);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => ScanRatesId);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async void OnScanDensityIdChangedCommandExecuted(LlpScanDensities scanDensityIdNewValue)
        {
            if (ScanDensityId == scanDensityIdNewValue)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Same order as the other handlers: device scan density first, then the model.
                await LlpManager.SetLlpScanDensity(scanDensityIdNewValue);
                ScanDensityId = scanDensityIdNewValue;
                this.OnSettingPropertyChanged(() => ScanDensityId);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => ScanDensityId);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async void OnReflectionFilterChangedCommandExecuted(bool reflectionFilterNewValue)
        {
            if (ReflectionFilter == reflectionFilterNewValue)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Reflection filter on/off follows the same device-then-model order.
                await LlpManager.SetLlpReflectionFilterOn(reflectionFilterNewValue);
                ReflectionFilter = reflectionFilterNewValue;
                this.OnSettingPropertyChanged(() => ReflectionFilter);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => ReflectionFilter);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async void OnReflectionFilterValueChangedCommandExecuted(double reflectionFilterValueNewValue)
        {
            // Compares after truncation, so slider moves within one integer cause no device call.
            // Example: the model holds 12 and the slider reports 12.9, so `(int)12.9` is 12 and
            // the handler returns.
            if (ReflectionFilterValue == (int)reflectionFilterValueNewValue)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                await LlpManager.SetLlpReflectionFilterValue((int)reflectionFilterValueNewValue);
                ReflectionFilterValue = (int)reflectionFilterValueNewValue;
                this.OnSettingPropertyChanged(() => ReflectionFilterValue);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => ReflectionFilterValue);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async void OnAngularFilterValueChangedCommandExecuted(double threshold)
        {
            // Truncates toward zero: 45.7 becomes 45. The same integer is compared, sent to the
            // device and stored.
            int newThershold = (int)threshold;
            if (AngularFilter == newThershold)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                await LlpManager.SetAngularFilter(newThershold);
                AngularFilter = newThershold;
                this.OnSettingPropertyChanged(() => AngularFilter);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => AngularFilter);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async void HighDensityChangedCommandExecuted(bool highDensityEnabled)
        {
            if (HighDensity == highDensityEnabled)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // `IsScanDensityEnabled` depends on this flag. It is refreshed through the
                // "HighDensity" notification raised by the setter call that follows.
                await LlpManager.SetLlpHighDensityOn(highDensityEnabled);
                HighDensity = highDensityEnabled;
                this.OnSettingPropertyChanged(() => HighDensity);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => HighDensity);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async void OnMaxScanRateChangedCommandExecuted(double maxScanRate)
        {
            // Unlike the `(int)` casts elsewhere, `Convert.ToInt32` rounds to the nearest integer,
            // sending halves to the even one: 7.6 becomes 8, 2.5 becomes 2, and 3.5 becomes 4.
            var maxScanRateInteger = Convert.ToInt32(maxScanRate);
            if (MaxScanRate == maxScanRateInteger)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                await LlpManager.SetLlpMaxScanRate(maxScanRateInteger);
                MaxScanRate = maxScanRateInteger;
                this.OnSettingPropertyChanged(() => MaxScanRate);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => MaxScanRate);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        private async void OnDarkAndShinyModeChangedCommandExecuted(bool enabled)
        {
            if (DarkAndShinyMode == enabled)
                return;

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Dark-and-shiny mode is written through the private setter only once the device
                // call has completed.
                await LlpManager.SetDarkAndShinyMode(enabled);
                DarkAndShinyMode = enabled;
                this.OnSettingPropertyChanged(() => DarkAndShinyMode);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => DarkAndShinyMode);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }
        #endregion

        #region OnDispose
        /// <summary>
        /// With `disposing` true, the command properties listed here are set to null before base
        /// disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MovementFilterChangedCommand = null;
                MovementFilterValueChangedCommand = null;
                ScanRatesIdChangedCommand = null;
                ScanDensityIdChangedCommand = null;
                ReflectionFilterChangedCommand = null;
                ReflectionFilterValueChangedCommand = null;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
