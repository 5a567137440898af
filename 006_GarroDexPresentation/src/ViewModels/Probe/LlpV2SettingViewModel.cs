/*
 * Binds the LLP sensor V2 settings screen to an LlpV2SettingModel that the base class holds as
 * CurrentModel and OriginalModel. Each editable value is a property that reads CurrentModel and
 * writes through the base UpdateModelProperty helper. Change commands from the view go to handlers
 * that follow one sequence. A handler skips a value that is unchanged, shows a busy indicator and
 * sends the value to LlpManager, and only after that stores it in the model. If the call fails,
 * the handler shows an error prompt and re-notifies the property so the view reads back the old
 * value. The bound strings give each allowed range, and their lower bounds seed the defaults.
 */
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using Caliburn.Micro;
using System;
using System.ComponentModel;
using System.Windows;

namespace GarroDex.Presentation.ViewModels.Probe
{
    /// <summary>
    /// View model for LLP sensor V2 setting.
    /// </summary>
    public class LlpV2SettingViewModel : LlpBaseSettingViewModel<LlpV2SettingModel>
    {
        public LlpV2SettingViewModel(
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
            // The three threshold commands carry a double that the handlers truncate to int. The
            // scan rate and density commands carry their enum values directly.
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
            // The setter does not write the model itself. It hands the base helper the
            // OriginalModel value, the CurrentModel value, the new value, a delegate that performs
            // the write, and the property's name.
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
            // The enum-valued settings go through the same helper as the integer thresholds, with
            // the same argument order.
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
        /// Gets a boolean to enable/disable the Maximum Exposure textbox
        /// </summary>
        public bool IsMaximumExposureEnable
        {
            // True only for the three auto-exposure algorithms, so the Maximum Exposure box is
            // disabled for any other AlgorithmsId. The value is computed on each read, so the view
            // learns of a change only through the notification raised in OnPropertyChanged.
            get => CurrentModel.AlgorithmsId == LlpScanAlgorithms.AutoExposureHighQuality ||
                   CurrentModel.AlgorithmsId == LlpScanAlgorithms.AutoExposureMidQuality ||
                   CurrentModel.AlgorithmsId == LlpScanAlgorithms.AutoExposureLowQuality;
        }

        /// <summary>
        /// The range limits are kept as strings for the view, and Exposure allows 2 to 80.
        /// LoadDefaultValues also parses the lower bounds, so each must stay a valid integer or
        /// int.Parse throws.
        /// </summary>
        public string ExposureLowerBoundStr => "2";
        public string ExposureUpperBoundStr => "80";

        /// <summary>
        /// The noise threshold allows 10 to 255, which is a higher floor than the peak and width
        /// thresholds.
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
        /// Each command is built in the constructor and cleared in Dispose, which is why the
        /// setters are public.
        /// </summary>
        public RelayCommand<double> NoiseThresholdChangedCommand { get; set; }
        public RelayCommand<double> PeakThreshouldChangedCommand { get; set; }
        public RelayCommand<double> WidthThreshouldChangedCommand { get; set; }
        public RelayCommand<LlpScanRates> ScanRatesIdChangedCommand { get; set; }
        public RelayCommand<LlpScanDensities> ScanDensityIdChangedCommand { get; set; }

        #endregion

        /// <summary>
        /// IsMaximumExposureEnable is derived from AlgorithmsId and has no setter. When a change to
        /// AlgorithmsId is reported, the view must be told separately that the flag may have
        /// changed. Every event, including that one, is then passed on to the base handler.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LlpV2SettingModel.AlgorithmsId))
            {
                NotifyOfPropertyChange(() => IsMaximumExposureEnable);
            }
            
            base.OnPropertyChanged(sender, e);
        }
        
        /// <summary>
        /// Seeds a model with the lower bound of each range: NoiseThreshold gets 10, and Exposure,
        /// PeakThreshold and WidthThreshold get 2. ScanRatesId and ScanDensityId are not set here
        /// and keep whatever the model already holds.
        /// </summary>
        protected override void LoadDefaultValues(LlpV2SettingModel dataModel)
        {
            dataModel.Exposure = int.Parse(ExposureLowerBoundStr);
            dataModel.NoiseThreshold = int.Parse(NoiseThresholdLowerBoundStr);
            dataModel.PeakThreshold = int.Parse(PeakThreshouldLowerBoundStr);
            dataModel.WidthThreshold = int.Parse(WidthThreshouldLowerBoundStr);
        }
                
        /// <summary>
        /// The double is truncated toward zero, so 12.9 becomes 12. If that equals the current
        /// NoiseThreshold, nothing is sent to the device and no busy indicator appears.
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
                // The device is updated first and the model only after this call completes, so a
                // failed call leaves NoiseThreshold at its old value.
                await LlpManager.SetLlpNoiseThreshold((int)noiseThresholdNewValue);

                NoiseThreshold = (int)noiseThresholdNewValue;

                // The change is reported through OnSettingPropertyChanged only on success, once
                // the model holds the new value.
                this.OnSettingPropertyChanged(() => NoiseThreshold);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));

                // The control may still show the rejected value. Raising a change for the
                // unchanged property makes the binding read the old value back.
                NotifyOfPropertyChange(() => NoiseThreshold);
            }
            finally
            {
                // This sits in finally so the indicator is cleared on both success and failure.
                // The early return above never shows it, so that path has nothing to hide.
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Peak threshold follows the same order: truncate, skip if unchanged, send to LlpManager,
        /// then store and report, or prompt and re-notify on error.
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
        /// Width threshold follows the same order. A value of 5.99 is sent as 5, so the slider's
        /// fractional part never reaches the device.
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
        /// Scan rates arrive as enum members, so there is no truncation. Equality with the current
        /// ScanRatesId is the only guard before the device call.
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
        /// Scan density follows the same guard, device call, then store sequence. A failure leaves
        /// ScanDensityId untouched and re-notifies it.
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
        /// The command references are dropped only when disposing is true. base.Dispose runs in
        /// both cases.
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
