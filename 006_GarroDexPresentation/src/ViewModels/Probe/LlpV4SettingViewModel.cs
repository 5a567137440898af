/*
 * Binds the noise, peak and width thresholds and the scan rate and scan density of a
 * LlpV4SettingModel to the view, and sends each user change to the device through LlpManager
 * before storing it. Each property reads from CurrentModel and writes through UpdateModelProperty,
 * which also receives the matching OriginalModel value. The view raises one RelayCommand per
 * setting. Its handler ignores an unchanged value, shows the busy indicator and awaits the
 * LlpManager setter; only after that succeeds does it update the property and call
 * OnSettingPropertyChanged. On failure the error is shown as a prompt and the property is
 * re-announced so the view reads back the stored value. Default values come from the same
 * lower-bound strings the view binds to.
 */
using System;
using Caliburn.Micro;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.ViewModels.Probe
{
	public class LlpV4SettingViewModel : LlpBaseSettingViewModel<DataModels.Probe.LlpV4SettingModel>
	{


		/// <summary>
		/// Each command is created once here and bound to one private handler. The double-typed
		/// commands receive fractional values, which the handlers truncate to int before comparing
		/// and sending them.
		/// </summary>
		public LlpV4SettingViewModel(IValidationManager validationManager, IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator)
			: base(validationManager, promptManager, busyIndicatorService, eventAggregator)
		{
			NoiseThresholdChangedCommand = new RelayCommand<double>(OnNoiseThresholdChangedCommandExecuted);
			PeakThreshouldChangedCommand = new RelayCommand<double>(OnPeakThreshouldChangedCommandExecuted);
			WidthThreshouldChangedCommand = new RelayCommand<double>(OnWidthThreshouldChangedCommandExecuted);
			ScanRatesIdChangedCommand = new RelayCommand<LlpScanRates>(OnScanRatesIdChangedCommandExecuted);
			ScanDensityIdChangedCommand = new RelayCommand<LlpScanDensities>(OnScanDensityIdChangedCommandExecuted);
		}

		#region Public properties

		public int NoiseThreshold
		{
			get => CurrentModel.NoiseThreshold;
			set
			{
				// UpdateModelProperty gets the original value, the current value and the new
				// value, and is handed the write to CurrentModel as a lambda instead of doing it
				// itself. The other four properties follow the same pattern.
				UpdateModelProperty(OriginalModel.NoiseThreshold, CurrentModel.NoiseThreshold, value, (newValue) =>
				{
					CurrentModel.NoiseThreshold = newValue;
				});
			}
		}

		public int WidthThreshold
		{
			get => CurrentModel.WidthThreshold;
			set
			{
				UpdateModelProperty(OriginalModel.WidthThreshold, CurrentModel.WidthThreshold, value, (newValue) =>
				{
					CurrentModel.WidthThreshold = newValue;
				});
			}
		}

		public int PeakThreshold
		{
			get => CurrentModel.PeakThreshold;
			set
			{
				UpdateModelProperty(OriginalModel.PeakThreshold, CurrentModel.PeakThreshold, value, (newValue) =>
				{
					CurrentModel.PeakThreshold = newValue;
				});
			}
		}

		public LlpScanRates ScanRatesId
		{
			get => CurrentModel.ScanRatesId;
			set
			{
				UpdateModelProperty(OriginalModel.ScanRatesId, CurrentModel.ScanRatesId, value, (newValue) =>
				{
					CurrentModel.ScanRatesId = newValue;
				});
			}
		}
		public LlpScanDensities ScanDensityId
		{
			get => CurrentModel.ScanDensityId;
			set
			{
				UpdateModelProperty(OriginalModel.ScanDensityId, CurrentModel.ScanDensityId, value, (newValue) =>
				{
					CurrentModel.ScanDensityId = newValue;
				});
			}
		}

		/// <summary>
		/// Ranges are kept as strings for binding. LoadDefaultValues parses the lower bounds with
		/// int.Parse, so each of those strings must remain a valid integer or seeding a model
		/// throws.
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
		public RelayCommand<LlpScanRates> ScanRatesIdChangedCommand { get; set; }
		public RelayCommand<LlpScanDensities> ScanDensityIdChangedCommand { get; set; }

		#endregion

		#region Protected memebers

		/// <summary>
		/// Seeds a fresh model from the lower bounds: Exposure 2, NoiseThreshold 10, PeakThreshold
		/// 2 and WidthThreshold 2. The scan rate and scan density keep whatever the model already
		/// holds.
		/// </summary>
		protected override void LoadDefaultValues(DataModels.Probe.LlpV4SettingModel dataModel)
		{
			dataModel.Exposure = int.Parse(ExposureLowerBoundStr);
			dataModel.NoiseThreshold = int.Parse(NoiseThresholdLowerBoundStr);
			dataModel.PeakThreshold = int.Parse(PeakThreshouldLowerBoundStr);
			dataModel.WidthThreshold = int.Parse(WidthThreshouldLowerBoundStr);
		}

		#endregion

		#region Command Handlers
		async void OnNoiseThresholdChangedCommandExecuted(double noiseThresholdNewValue)
		{
			// The cast truncates toward zero, so a control value of 10.7 becomes 10. If
			// NoiseThreshold is already 10, the handler returns before showing the busy indicator
			// or calling the device.
			if (NoiseThreshold == (int)noiseThresholdNewValue)
			{
				return;
			}
			//> We're using infinite indeterminate progress bar
			BusyIndicatorService.ShowBusyIndicator();
			try
			{
				// The device is set first and the property only afterwards, so the model never
				// takes a value that the LlpManager call rejected with an exception.
				await this.LlpManager.SetLlpNoiseThreshold((int)noiseThresholdNewValue);
				NoiseThreshold = (int)noiseThresholdNewValue;
				// Reached only on success; the catch path raises a plain NotifyOfPropertyChange
				// instead.
				OnSettingPropertyChanged(() => NoiseThreshold);
			}
			catch (Exception exception)
			{
				PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
				// Re-announces the unchanged property so bound controls read back the stored value
				// rather than keep showing the rejected one.
				NotifyOfPropertyChange(() => NoiseThreshold);
			}
			finally
			{
				// Runs after both success and failure, pairing every ShowBusyIndicator. The early
				// no-change return exits before the indicator is shown, so it needs no hide.
				BusyIndicatorService.HideBusyIndicator();
			}
		}
		/// <summary>
		/// Same flow as the noise threshold handler, sending the truncated value through
		/// SetLlpPeakThreshold.
		/// </summary>
		async void OnPeakThreshouldChangedCommandExecuted(double peakThreshouldNewValue)
		{
			if (PeakThreshold == (int)peakThreshouldNewValue)
			{
				return;
			}
			//> We're using infinite indeterminate progress bar
			BusyIndicatorService.ShowBusyIndicator();
			try
			{
				await this.LlpManager.SetLlpPeakThreshold((int)peakThreshouldNewValue);
				PeakThreshold = (int)peakThreshouldNewValue;
				OnSettingPropertyChanged(() => PeakThreshold);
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
		/// Same flow, sending the truncated value through SetLlpWidthThreshold.
		/// </summary>
		async void OnWidthThreshouldChangedCommandExecuted(double widthThreshouldNewValue)
		{
			if (WidthThreshold == (int)widthThreshouldNewValue)
			{
				return;
			}
			//> We're using infinite indeterminate progress bar
			BusyIndicatorService.ShowBusyIndicator();
			try
			{
				await this.LlpManager.SetLlpWidthThreshold((int)widthThreshouldNewValue);
				WidthThreshold = (int)widthThreshouldNewValue;
				OnSettingPropertyChanged(() => WidthThreshold);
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
		/// Enum values are compared and sent as they are, with no cast, so any differing member
		/// triggers a device call.
		/// </summary>
		async void OnScanRatesIdChangedCommandExecuted(LlpScanRates scanRatesIdNewValue)
		{
			if (ScanRatesId == scanRatesIdNewValue)
			{
				return;
			}
			//> We're using infinite indeterminate progress bar
			BusyIndicatorService.ShowBusyIndicator();
			try
			{
				await this.LlpManager.SetLlpScanRate(scanRatesIdNewValue);
				ScanRatesId = scanRatesIdNewValue;
				OnSettingPropertyChanged(() => ScanRatesId);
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
		async void OnScanDensityIdChangedCommandExecuted(LlpScanDensities scanDensityIdNewValue)
		{
			if (ScanDensityId == scanDensityIdNewValue)
			{
				return;
			}
			//> We're using infinite indeterminate progress bar
			BusyIndicatorService.ShowBusyIndicator();
			try
			{
				await this.LlpManager.SetLlpScanDensity(scanDensityIdNewValue);
				ScanDensityId = scanDensityIdNewValue;
				OnSettingPropertyChanged(() => ScanDensityId);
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

		#endregion

		/// <summary>
		/// When disposing, the view model drops its references to the commands, whose delegates
		/// point at this instance's handlers. The base Dispose is then called in both cases.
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
