/*
 * Laser line probe view model for LaserLineV4ProbeModel offering live readouts, a high accuracy
 * switch and the current model's scan options. InformationModel supplies the readouts, which are
 * re-announced after the base class handles every scan-arm update. The high accuracy toggle goes
 * through HighAccuracyModeChangedCommand, whose handler requests a precision mode from LlpManager
 * and writes the flag to CurrentModel only after that call succeeds. LoadSettingsViewModel gives
 * the scan options and manager to a settings list, then loads it.
 */
using System;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using Caliburn.Micro;

namespace GarroDex.Presentation.ViewModels.Probe
{
    public class LaserLineV4ProbeViewModel : LaserLineBaseProbeViewModel<LaserLineV4ProbeModel>
    {
        #region Constructors

        public LaserLineV4ProbeViewModel(IPromptManager promptManager, IValidationManager validationManager, IDeviceManager deviceManager, IViewModelsFactory viewModelFactory, IFileManager fileManager, IProbesManager probesManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator, ILlpManager llpManager)
            : base(promptManager, validationManager, deviceManager, viewModelFactory, fileManager, probesManager, busyIndicatorService, eventAggregator, llpManager)
        {
            // Built here and cleared in Dispose; the view should drive the switch through this
            // command, since the HighAccuracyMode setter alone never reaches the device.
            HighAccuracyModeChangedCommand = new RelayCommand<bool>(OnHighAccuracyModeChangedCommand);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Evaluates to null while InformationModel is null; having no setter, it is refreshed in
        /// the view by the notifications raised in DeviceManagerOnLlpScanArmUpdate.
        /// </summary>
        public int? MaxPixel => InformationModel?.MaxPixel;

        public int? DynamicExposure => InformationModel?.DynamicExposure;

        public double? Saturation => InformationModel?.Saturation;

        /// <summary>
        /// A pass-through to CurrentModel that notifies on every set, changed or not; no device
        /// request is made from here.
        /// </summary>
        public bool HighAccuracyMode
        {
            get => CurrentModel.HighAccuracyMode;
            set
            {
                CurrentModel.HighAccuracyMode = value;
                NotifyOfPropertyChange(() => HighAccuracyMode);
            }
        }

        /// <summary>
        /// Hands out CurrentModel's array itself, which LoadSettingsViewModel then gives to the
        /// settings list.
        /// </summary>
        public LlpScanRates[] AvailableScanRates => CurrentModel.AvailableScanRates;

        public LlpScanDensities[] AvailableScanDensities => CurrentModel.AvailableScanDensities;

        public RelayCommand<bool> HighAccuracyModeChangedCommand { get; set; }

        #endregion Properties

        #region PublicMethods

        /// <summary>
        /// Everything the list needs is assigned before LoadData is awaited; the method returns
        /// LoadData's result, and on false SettingsViewModel still refers to the new instance.
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> LoadSettingsViewModel()
        {
            SettingsViewModel = ViewModelFactory.GetInstance<LlpSettingsListViewModel, ILlpSettingsListViewModel>();
            SettingsViewModel.AvailableAlgorithms = AvailableAlgorithms;
            SettingsViewModel.AvailableScanDensities = AvailableScanDensities;
            SettingsViewModel.AvailableScanRates = AvailableScanRates;
            SettingsViewModel.LlpManager = LlpManager;

            if (!await SettingsViewModel.LoadData((ProbLlpType)CurrentModel.Type, CustomSetting, IsEditable))
                return false;

            return true;
        }

        #endregion PublicMethods

        #region PrivateMethods

        protected override void DeviceManagerOnLlpScanArmUpdate(object sender, EventArgs<ILaserLineProbeUpdate> e)
        {
            base.DeviceManagerOnLlpScanArmUpdate(sender, e);

            // These three are announced only after the base handler returns, so views re-read them
            // from InformationModel.
            NotifyOfPropertyChange<int?>(() => MaxPixel);
            NotifyOfPropertyChange<int?>(() => DynamicExposure);
            NotifyOfPropertyChange<double?>(() => Saturation);
        }

        /// <summary>
        /// Example: from false, a call with true requests MegaScan; if the request succeeds
        /// HighAccuracyMode becomes true, and if it throws it remains false.
        /// </summary>
        private async void OnHighAccuracyModeChangedCommand(bool newHighAccuracyMode)
        {
            // No device request and no busy indicator when the requested mode equals the current
            // one.
            if (HighAccuracyMode == newHighAccuracyMode)
                return;

            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await LlpManager.SetPrecisionMode(
                    newHighAccuracyMode ? PrecisionMode.MegaScan : PrecisionMode.QuickScan,
                    null);
                    
                // Only runs after SetPrecisionMode completes without an exception, keeping the
                // model unchanged on failure.
                HighAccuracyMode = newHighAccuracyMode;
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new DataModels.Prompts.Prompt(ex.Message, PromptCategory.Error));

                // Re-announces the unchanged value so a bound control showing the requested state
                // reads back the stored one.
                NotifyOfPropertyChange(() => HighAccuracyMode);
            }
            finally
            {
                // The busy indicator shown above is hidden on both the success and the failure
                // path.
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Clears the command only on the disposing path, then always calls base.Dispose.
            if (disposing)
                HighAccuracyModeChangedCommand = null;

            base.Dispose(disposing);
        }

        #endregion PrivateMethods
    }
}
