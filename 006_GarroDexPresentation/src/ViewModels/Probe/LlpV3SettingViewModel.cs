/*
 * Binds the LLP sensor V3 settings screen to an LlpV3SettingModel that the base class holds as
 * CurrentModel and OriginalModel. The properties read CurrentModel and route writes through the
 * base UpdateModelProperty helper. The commands let the view request a new threshold, scan rate or
 * scan density. Each handler ignores a value equal to the current one. Otherwise it pushes the
 * value to LlpManager under a busy indicator, and only then stores and reports it. On failure it
 * prompts with the exception message and re-notifies the unchanged property. The bound range
 * strings also supply, through their lower bounds, the defaults loaded into a model.
 */
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using Caliburn.Micro;
using System;

namespace GarroDex.Presentation.ViewModels.Probe
{
    /// <summary>
    /// View model for LLP sensor V3 setting.
    /// </summary>
    public class LlpV3SettingViewModel : LlpBaseSettingViewModel<LlpV3SettingModel>
    {
        public LlpV3SettingViewModel(
            IValidationManager validationManager,
            IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService,
            IEventAggregator eventAggregator)
            :
            base(validationManager,
                 promptManager,
                 busyIndicatorService,
                 eventAggregator)
        {
            // The threshold commands take a double from the view, which the handlers cast to int.
            // The rate and density commands take enum values.
            NoiseThresholdChangedCommand = new RelayCommand<double>(OnNoiseThresholdChangedCommandExecuted);
            PeakThreshouldChangedCommand = new RelayCommand<double>(OnPeakThreshouldChangedCommandExecuted);
            WidthThreshouldChangedCommand = new RelayCommand<double>(OnWidthThreshouldChangedCommandExecuted);
            ScanRatesIdChangedCommand = new RelayCommand<LlpScanRates>(OnScanRatesIdChangedCommandExecuted);
            ScanDensityIdChangedCommand = new RelayCommand<LlpScanDensities>(OnScanDensityIdChangedCommandExecuted);
        }

        #region Properties

        public int NoiseThreshold
        {
            get => CurrentModel.NoiseThreshold;
            // The setter passes the OriginalModel value, the CurrentModel value, the new value, a
            // write-back delegate and the property name to the base helper, and never assigns the
            // model directly.
            set => UpdateModelProperty(
                OriginalModel.NoiseThreshold,
                CurrentModel.NoiseThreshold,
                value,
                newValue => CurrentModel.NoiseThreshold = newValue,
                nameof(NoiseThreshold));
        }

        public int WidthThreshold
        {
            get => CurrentModel.WidthThreshold;
            set => UpdateModelProperty(
                OriginalModel.WidthThreshold,
                CurrentModel.WidthThreshold,
                value,
                newValue => CurrentModel.WidthThreshold = newValue,
                nameof(WidthThreshold));
        }

        public int PeakThreshold
        {
            get => CurrentModel.PeakThreshold;
            set => UpdateModelProperty(
                OriginalModel.PeakThreshold,
                CurrentModel.PeakThreshold,
                value,
                newValue => CurrentModel.PeakThreshold = newValue,
                nameof(PeakThreshold));
        }

        public LlpScanRates ScanRatesId
        {
            get => CurrentModel.ScanRatesId;
            // The enum settings use the same helper call shape as the integer thresholds.
            set => UpdateModelProperty(
                OriginalModel.ScanRatesId,
                CurrentModel.ScanRatesId,
                value,
                newValue => CurrentModel.ScanRatesId = newValue,
                nameof(ScanRatesId));
        }
        
        public LlpScanDensities ScanDensityId
        {
            get => CurrentModel.ScanDensityId;
            set => UpdateModelProperty(
                OriginalModel.ScanDensityId,
                CurrentModel.ScanDensityId,
                value,
                newValue => CurrentModel.ScanDensityId = newValue,
                nameof(ScanDensityId));
        }

        /// <summary>
        /// The bounds are strings for binding. Exposure spans 2 to 80. The lower bounds are parsed
        /// by LoadDefaultValues, so they must remain integer text.
        /// </summary>
        public string ExposureLowerBoundStr => "2";
        public string ExposureUpperBoundStr => "80";

        /// <summary>
        /// The noise threshold floor is 10, while peak and width start at 2. Width is also capped
        /// lower, at 20 instead of 255.
        /// </summary>
        public string NoiseThresholdLowerBoundStr => "10";
        public string NoiseThresholdUpperBoundStr => "255";

        public string PeakThreshouldLowerBoundStr => "2";
        public string PeakThreshouldUpperBoundStr => "255";

        public string WidthThreshouldLowerBoundStr => "2";
        public string WidthThreshouldUpperBoundStr => "20";

        #endregion

        #region Commands

        /// <summary>
        /// The commands are created in the constructor and set to null in Dispose.
        /// </summary>
        public RelayCommand<double> NoiseThresholdChangedCommand { get; set; }
        public RelayCommand<double> PeakThreshouldChangedCommand { get; set; }
        public RelayCommand<double> WidthThreshouldChangedCommand { get; set; }
        public RelayCommand<LlpScanRates> ScanRatesIdChangedCommand { get; set; }
        public RelayCommand<LlpScanDensities> ScanDensityIdChangedCommand { get; set; }

        #endregion
        
        /// <summary>
        /// Fills a model with each range's lower bound: Exposure 2, NoiseThreshold 10,
        /// PeakThreshold 2, WidthThreshold 2. The scan rate and density are left as the model has
        /// them.
        /// </summary>
        protected override void LoadDefaultValues(LlpV3SettingModel dataModel)
        {
            dataModel.Exposure = int.Parse(ExposureLowerBoundStr);
            dataModel.NoiseThreshold = int.Parse(NoiseThresholdLowerBoundStr);
            dataModel.PeakThreshold = int.Parse(PeakThreshouldLowerBoundStr);
            dataModel.WidthThreshold = int.Parse(WidthThreshouldLowerBoundStr);
        }
    
        /// <summary>
        /// The cast truncates toward zero, so 10.8 is compared and sent as 10. An unchanged value
        /// returns before the busy indicator is shown.
        /// </summary>
        private async void OnNoiseThresholdChangedCommandExecuted(double noiseThresholdNewValue)
        {
            bool shouldSetLlpParameters = NoiseThreshold != (int)noiseThresholdNewValue;
            if (!shouldSetLlpParameters)
            {
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                // The device call comes before the model write. If it throws, NoiseThreshold keeps
                // its old value and the catch runs.
                await LlpManager.SetLlpNoiseThreshold((int)noiseThresholdNewValue);

                NoiseThreshold = (int)noiseThresholdNewValue;

                // The setting change is reported only after both the device and the model hold the
                // new value.
                this.OnSettingPropertyChanged(() => NoiseThreshold);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));

                // Re-notifying the unchanged property makes the bound control drop the rejected
                // value and show the stored one again.
                NotifyOfPropertyChange(() => NoiseThreshold);
            }
            finally
            {
                // The indicator is hidden on every path that showed it, whether the call succeeded
                // or threw.
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Peak threshold uses the same sequence: truncate, compare, send, then store and report,
        /// or prompt and re-notify.
        /// </summary>
        private async void OnPeakThreshouldChangedCommandExecuted(double peakThreshouldNewValue)
        {
            bool shouldSetLlpParameters = PeakThreshold != (int)peakThreshouldNewValue;
            if (!shouldSetLlpParameters)
            {
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await LlpManager.SetLlpPeakThreshold((int)peakThreshouldNewValue);

                PeakThreshold = (int)peakThreshouldNewValue;

                this.OnSettingPropertyChanged(() => PeakThreshold);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));

                NotifyOfPropertyChange(() => PeakThreshold);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }
        
        /// <summary>
        /// Width threshold uses the same sequence. A value equal to WidthThreshold after truncation
        /// causes no device call.
        /// </summary>
        private async void OnWidthThreshouldChangedCommandExecuted(double widthThreshouldNewValue)
        {
            bool shouldSetLlpParameters = WidthThreshold != (int)widthThreshouldNewValue;
            if (!shouldSetLlpParameters)
            {
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await LlpManager.SetLlpWidthThreshold((int)widthThreshouldNewValue);

                WidthThreshold = (int)widthThreshouldNewValue;

                this.OnSettingPropertyChanged(() => WidthThreshold);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));

                NotifyOfPropertyChange(() => WidthThreshold);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }
        
        /// <summary>
        /// The scan rate is compared as an enum, without a cast, before LlpManager.SetLlpScanRate
        /// is awaited.
        /// </summary>
        private async void OnScanRatesIdChangedCommandExecuted(LlpScanRates scanRatesIdNewValue)
        {
            bool shouldSetLlpParameters = ScanRatesId != scanRatesIdNewValue;
            if (!shouldSetLlpParameters)
            {
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                // On failure ScanRatesId is not assigned, so the model keeps the rate the device
                // last accepted through this handler.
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
        
        /// <summary>
        /// Scan density follows the same guard, device call, then store order as the other
        /// handlers.
        /// </summary>
        private async void OnScanDensityIdChangedCommandExecuted(LlpScanDensities scanDensityIdNewValue)
        {
            bool shouldSetLlpParameters = ScanDensityId != scanDensityIdNewValue;
            if (!shouldSetLlpParameters)
            {
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();

            try
            {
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

        /// <summary>
        /// The commands are cleared only when disposing is true. base.Dispose is always called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                NoiseThresholdChangedCommand = null;
                PeakThreshouldChangedCommand = null;
                WidthThreshouldChangedCommand = null;
                ScanRatesIdChangedCommand = null;
                ScanDensityIdChangedCommand = null;
            }

            base.Dispose(disposing);
        }
    }
}
