/*
 * Edit model for version 1 LLP settings, exposing the integer noise, peak and width thresholds and
 * their fixed limits as strings. Each property setter passes the original value, the current value
 * and the new value to the base UpdateModelProperty helper. The three commands receive a double
 * from the UI, send the truncated integer to the LLP through LlpManager, and store it in the model
 * only when the LLP call succeeds. On failure they show the error and re-raise the notification so
 * the bound control goes back to the stored value.
 */
using Caliburn.Micro;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using System;
using System.Linq.Expressions;

namespace GarroDex.Presentation.ViewModels.Probe
{
    public class LlpV1SettingViewModel : LlpBaseSettingViewModel<LlpV1SettingModel>
    {
        #region Constructor

        public LlpV1SettingViewModel(IValidationManager validationManager,
                                     IPromptManager promptManager,
                                     IBusyIndicatorService busyIndicatorService,
                                     IEventAggregator eventAggregator)
            : base(validationManager, promptManager, busyIndicatorService, eventAggregator)
        {
            NoiseThresholdChangedCommand = new RelayCommand<double>(OnNoiseThresholdChangedCommandExecuted);
            PeakThreshouldChangedCommand = new RelayCommand<double>(OnPeakThreshouldChangedCommandExecuted);
            WidthThreshouldChangedCommand = new RelayCommand<double>(OnWidthThreshouldChangedCommandExecuted);
        }

        #endregion Constructor

        #region Public Properties

        public int NoiseThreshold
        {
            get => CurrentModel.NoiseThreshold;
            set => UpdateModelProperty(OriginalModel.NoiseThreshold,
                                       CurrentModel.NoiseThreshold,
                                       value,
                                       newValue => CurrentModel.NoiseThreshold = newValue,
                                       nameof(NoiseThreshold),
                                       null);
        }

        public int WidthThreshold
        {
            get => CurrentModel.WidthThreshold;
            set => UpdateModelProperty(OriginalModel.WidthThreshold,
                                       CurrentModel.WidthThreshold,
                                       value,
                                       newValue => CurrentModel.WidthThreshold = newValue,
                                       nameof(WidthThreshold),
                                       null);
        }

        public int PeakThreshold
        {
            get => CurrentModel.PeakThreshold;
            set => UpdateModelProperty(OriginalModel.PeakThreshold,
                                       CurrentModel.PeakThreshold,
                                       value,
                                       newValue => CurrentModel.PeakThreshold = newValue,
                                       nameof(PeakThreshold),
                                       null);
        }

        /// <summary>
        /// True only for the three auto-exposure algorithms. OnPropertyChanged re-raises this
        /// property whenever AlgorithmsId changes.
        /// </summary>
        public bool IsMaximumExposureEnable => CurrentModel.AlgorithmsId == LlpScanAlgorithms.AutoExposureHighQuality
                                                || CurrentModel.AlgorithmsId == LlpScanAlgorithms.AutoExposureMidQuality
                                                || CurrentModel.AlgorithmsId == LlpScanAlgorithms.AutoExposureLowQuality;

        /// <summary>
        /// These limits are plain strings for binding, and LoadDefaultValues parses the lower
        /// bounds as integers, so a non-numeric value here would make int.Parse throw
        /// FormatException.
        /// </summary>
        public string ExposureLowerBoundStr => "2";

        public string ExposureUpperBoundStr => "80";

        public string NoiseThresholdLowerBoundStr => "10";

        public string NoiseThresholdUpperBoundStr => "255";

        public string PeakThreshouldLowerBoundStr => "2";

        public string PeakThreshouldUpperBoundStr => "255";

        public string WidthThreshouldLowerBoundStr => "2";

        public string WidthThreshouldUpperBoundStr => "20";

        public RelayCommand<double> NoiseThresholdChangedCommand { get; set; }
        public RelayCommand<double> PeakThreshouldChangedCommand { get; set; }
        public RelayCommand<double> WidthThreshouldChangedCommand { get; set; }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// The derived notification is raised before the base handler runs, for each model property
        /// change named AlgorithmsId.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CurrentModel.AlgorithmsId))
            {
                NotifyOfPropertyChange(() => IsMaximumExposureEnable);
            }

            base.OnPropertyChanged(sender, e);
        }

        /// <summary>
        /// A new model's defaults equal the lower bounds: Exposure 2, NoiseThreshold 10,
        /// PeakThreshold 2 and WidthThreshold 2. Changing a lower-bound string also changes the
        /// default.
        /// </summary>
        protected override void LoadDefaultValues(LlpV1SettingModel dataModel)
        {
            dataModel.Exposure = int.Parse(ExposureLowerBoundStr);
            dataModel.NoiseThreshold = int.Parse(NoiseThresholdLowerBoundStr);
            dataModel.PeakThreshold = int.Parse(PeakThreshouldLowerBoundStr);
            dataModel.WidthThreshold = int.Parse(WidthThreshouldLowerBoundStr);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// The incoming double is truncated toward zero before comparison. For example, 12.9
        /// becomes 12, and if NoiseThreshold is already 12 nothing is sent to the LLP.
        /// </summary>
        private async void OnNoiseThresholdChangedCommandExecuted(double noiseThresholdNewValue)
        {
            if (NoiseThreshold == (int)noiseThresholdNewValue)
            {
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                // The LLP is updated first, and the model and the setting-changed notification
                // follow only if that call does not throw. A failed call leaves the model
                // unchanged.
                await LlpManager.SetLlpNoiseThreshold((int)noiseThresholdNewValue);
                NoiseThreshold = (int)noiseThresholdNewValue;
                this.OnSettingPropertyChanged(() => NoiseThreshold);
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                // Re-raising the notification makes the bound control read back the unchanged
                // model value instead of keeping the rejected one.
                NotifyOfPropertyChange(() => NoiseThreshold);
            }
            finally
            {
                // Hiding the indicator in finally keeps it from staying visible after a failed
                // call.
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Same flow as the noise handler: truncate, skip if equal, send to the LLP, then store and
        /// notify only on success.
        /// </summary>
        private async void OnPeakThreshouldChangedCommandExecuted(double peakThreshouldNewValue)
        {
            if (PeakThreshold == (int)peakThreshouldNewValue)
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
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => PeakThreshold);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Same flow for the width threshold, whose limits are 2 to 20 rather than 2 to 255.
        /// </summary>
        private async void OnWidthThreshouldChangedCommandExecuted(double widthThreshouldNewValue)
        {
            if (WidthThreshold == (int)widthThreshouldNewValue)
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
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                NotifyOfPropertyChange(() => WidthThreshold);
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// The commands are released before the base class disposes its own state.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                NoiseThresholdChangedCommand = null;
                PeakThreshouldChangedCommand = null;
                WidthThreshouldChangedCommand = null;
            }
            base.Dispose(disposing);
        }

        #endregion Private Methods
    }
}
