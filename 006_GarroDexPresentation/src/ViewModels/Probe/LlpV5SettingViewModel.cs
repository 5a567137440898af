/*
 * Binds the thresholds, scan rate, scan density, laser intensity and reflection filter settings of
 * a LlpV5SettingModel to the view, and writes each user change to the device through LlpManager
 * before storing it. Properties read CurrentModel and write through UpdateModelProperty together
 * with the matching OriginalModel value. Each of the eight RelayCommands drives a handler that
 * ignores an unchanged value, shows the busy indicator and awaits an LlpManager setter. It then
 * updates the property and calls OnSettingPropertyChanged; a failure is shown as a prompt and the
 * property is re-announced. After the scan algorithm changes, the base step runs first and then
 * the laser intensity is read back from the device.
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
	public class LlpV5SettingViewModel : LlpBaseSettingViewModel<DataModels.Probe.LlpV5SettingModel>
	{


		/// <summary>
		/// ReflectionFilterChangedCommand carries a bool. The other numeric commands carry doubles,
		/// which their handlers truncate to int.
		/// </summary>
		public LlpV5SettingViewModel(IValidationManager validationManager, IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator)
			: base(validationManager, promptManager, busyIndicatorService, eventAggregator)
		{
			NoiseThresholdChangedCommand = new RelayCommand<double>(OnNoiseThresholdChangedCommandExecuted);
			PeakThreshouldChangedCommand = new RelayCommand<double>(OnPeakThreshouldChangedCommandExecuted);
			WidthThreshouldChangedCommand = new RelayCommand<double>(OnWidthThreshouldChangedCommandExecuted);
			ScanRatesIdChangedCommand = new RelayCommand<LlpScanRates>(OnScanRatesIdChangedCommandExecuted);
			ScanDensityIdChangedCommand = new RelayCommand<LlpScanDensities>(OnScanDensityIdChangedCommandExecuted);
			ReflectionFilterChangedCommand = new RelayCommand<bool>(OnReflectionFilterChangedCommandExecuted);
			ReflectionFilterValueChangedCommand = new RelayCommand<double>(OnReflectionFilterValueChangedCommandExecuted);
			LaserIntensityChangedCommand = new RelayCommand<double>(OnLaserIntensityChangedCommandExecuted);
		}

		#region Public properties

		public int NoiseThreshold
		{
			get => CurrentModel.NoiseThreshold;
			set
			{
				// UpdateModelProperty gets the original, current and new values, and performs the
				// write to CurrentModel through the lambda. Every property below uses the same
				// pattern.
				UpdateModelProperty(OriginalModel.NoiseThreshold, CurrentModel.NoiseThreshold, value, (newValue) =>
				{
					CurrentModel.NoiseThreshold = newValue;
				});
			}
		}

		/// <summary>
		/// Written both by its command handler, after SetLlpLaserIntensity succeeds, and by
		/// RefreshLaserIntensityValue, which copies the value read from the device.
		/// </summary>
		public int LaserIntensity
		{
			get => CurrentModel.LaserIntensity;
			set
			{
				UpdateModelProperty(OriginalModel.LaserIntensity, CurrentModel.LaserIntensity, value, (newValue) =>
				{
					CurrentModel.LaserIntensity = newValue;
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
		/// A flag held separately from ReflectionFilterValue. Each has its own command and its own
		/// LlpManager setter, so toggling the flag leaves the stored value untouched.
		/// </summary>
		public bool ReflectionFilter
		{
			get => CurrentModel.ReflectionFilter;
			set
			{
				UpdateModelProperty(OriginalModel.ReflectionFilter, CurrentModel.ReflectionFilter, value, (newValue) =>
				{
					CurrentModel.ReflectionFilter = newValue;
				});
			}
		}

		public int ReflectionFilterValue
		{
			get => CurrentModel.ReflectionFilterValue;
			set
			{
				UpdateModelProperty(OriginalModel.ReflectionFilterValue, CurrentModel.ReflectionFilterValue, value, (newValue) =>
				{
					CurrentModel.ReflectionFilterValue = newValue;
				});
			}
		}


		/// <summary>
		/// Ranges are kept as strings for binding, and LoadDefaultValues parses the lower bounds
		/// with int.Parse. Here the width lower bound is 0, so a fresh model starts with
		/// WidthThreshold 0.
		/// </summary>
		public string ExposureLowerBoundStr => "3";
		public string ExposureUpperBoundStr => "80";
		public string LaserIntensityLowerBoundStr => "1";
		public string LaserIntensityUpperBoundStr => "100";
		public string NoiseThresholdLowerBoundStr => "10";
		public string NoiseThresholdUpperBoundStr => "255";
		public string PeakThreshouldLowerBoundStr => "2";
		public string PeakThreshouldUpperBoundStr => "255";
		public string WidthThreshouldLowerBoundStr => "0";
		public string WidthThreshouldUpperBoundStr => "20";
		public string ReflectionFilterLowerBoundStr => "0";
		public string ReflectionFilterUpperBoundStr => "1000";

		public RelayCommand<double> NoiseThresholdChangedCommand { get; set; }
		public RelayCommand<double> PeakThreshouldChangedCommand { get; set; }
		public RelayCommand<double> WidthThreshouldChangedCommand { get; set; }
		public RelayCommand<LlpScanRates> ScanRatesIdChangedCommand { get; set; }
		public RelayCommand<LlpScanDensities> ScanDensityIdChangedCommand { get; set; }
		public RelayCommand<bool> ReflectionFilterChangedCommand { get; set; }
		public RelayCommand<double> ReflectionFilterValueChangedCommand { get; set; }
		public RelayCommand<double> LaserIntensityChangedCommand { get; set; }

		#endregion

		#region Protected memebers

		/// <summary>
		/// Seeds a fresh model with Exposure 3, LaserIntensity 1, NoiseThreshold 10, PeakThreshold
		/// 2, WidthThreshold 0 and ReflectionFilterValue 0. The ReflectionFilter flag, scan rate
		/// and scan density are left as the model holds them.
		/// </summary>
		protected override void LoadDefaultValues(DataModels.Probe.LlpV5SettingModel dataModel)
		{
			dataModel.Exposure = int.Parse(ExposureLowerBoundStr);
			dataModel.LaserIntensity = int.Parse(LaserIntensityLowerBoundStr);
			dataModel.NoiseThreshold = int.Parse(NoiseThresholdLowerBoundStr);
			dataModel.PeakThreshold = int.Parse(PeakThreshouldLowerBoundStr);
			dataModel.WidthThreshold = int.Parse(WidthThreshouldLowerBoundStr);
			dataModel.ReflectionFilterValue = int.Parse(ReflectionFilterLowerBoundStr);
		}

		#endregion

		/// <summary>
		/// Reads the laser intensity synchronously from LlpManager while the busy indicator is
		/// shown. If the read throws, it prompts the error and returns false; otherwise it returns
		/// true. The finally block hides the indicator on both paths, including the early return.
		/// </summary>
		private bool RefreshLaserIntensityValue()
		{
			//> We're using infinite indeterminate progress bar
			BusyIndicatorService.ShowBusyIndicator();
			try
			{
				// Assigned through the property setter, and so through UpdateModelProperty. Unlike
				// the command handlers, this path does not call OnSettingPropertyChanged.
				LaserIntensity = this.LlpManager.GetLaserIntensity();
			}
			catch (Exception exception)
			{
				PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
				return false;
			}
			finally
			{
				BusyIndicatorService.HideBusyIndicator();
			}
			return true;
		}

		/// <summary>
		/// The base step runs first, and a false result stops here without touching the device. The
		/// laser intensity is therefore read only after a successful algorithm update, and the
		/// refresh's own success becomes the result.
		/// </summary>
		protected override bool AfterAlgorithmIdUpdate(LlpScanAlgorithms algorithmsIdNewValue)
		{
			if (!base.AfterAlgorithmIdUpdate(algorithmsIdNewValue))
			{
				return false;
			}

			return RefreshLaserIntensityValue();
		}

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
				// The device call comes first and the property is set only after it completes
				// without throwing. This keeps the model from holding a value the device refused.
				await this.LlpManager.SetLlpNoiseThreshold((int)noiseThresholdNewValue);
				NoiseThreshold = (int)noiseThresholdNewValue;
				OnSettingPropertyChanged(() => NoiseThreshold);
			}
			catch (Exception exception)
			{
				PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
				// Re-announces the unchanged property so bound controls read back the stored value
				// instead of keeping the rejected one.
				NotifyOfPropertyChange(() => NoiseThreshold);
			}
			finally
			{
				// Pairs every ShowBusyIndicator on both success and failure. The early no-change
				// return exits before the indicator is shown.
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
		/// Same flow, sending the truncated value through SetLlpWidthThreshold. The lower bound
		/// here is 0.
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
		/// Enum values are compared and sent as they are, with no cast.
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
		/// <summary>
		/// Same flow as the scan rate handler, sending the density through SetLlpScanDensity.
		/// </summary>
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
		/// <summary>
		/// The bool is compared and sent through SetLlpReflectionFilterOn as it is. Only a change
		/// of state reaches the device.
		/// </summary>
		async void OnReflectionFilterChangedCommandExecuted(bool reflectionFilterNewValue)
		{
			if (ReflectionFilter == reflectionFilterNewValue)
			{
				return;
			}
			//> We're using infinite indeterminate progress bar
			BusyIndicatorService.ShowBusyIndicator();
			try
			{
				await this.LlpManager.SetLlpReflectionFilterOn(reflectionFilterNewValue);
				ReflectionFilter = reflectionFilterNewValue;
				OnSettingPropertyChanged(() => ReflectionFilter);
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
		/// <summary>
		/// For example, a control value of 250.9 is truncated to 250, both for the comparison and
		/// for SetLlpReflectionFilterValue.
		/// </summary>
		async void OnReflectionFilterValueChangedCommandExecuted(double reflectionFilterValueNewValue)
		{
			if (ReflectionFilterValue == (int)reflectionFilterValueNewValue)
			{
				return;
			}
			//> We're using infinite indeterminate progress bar
			BusyIndicatorService.ShowBusyIndicator();
			try
			{
				await this.LlpManager.SetLlpReflectionFilterValue((int)reflectionFilterValueNewValue);
				ReflectionFilterValue = (int)reflectionFilterValueNewValue;
				OnSettingPropertyChanged(() => ReflectionFilterValue);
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

		/// <summary>
		/// Sets the intensity on the device from the control. The same property is also overwritten
		/// from the device by RefreshLaserIntensityValue after each successful algorithm update.
		/// </summary>
		async void OnLaserIntensityChangedCommandExecuted(double laserIntensity)
		{
			if (LaserIntensity == (int)laserIntensity)
			{
				return;
			}
			//> We're using infinite indeterminate progress bar
			BusyIndicatorService.ShowBusyIndicator();
			try
			{
				await this.LlpManager.SetLlpLaserIntensity((int)laserIntensity);
				LaserIntensity = (int)laserIntensity;
				OnSettingPropertyChanged(() => LaserIntensity);
			}
			catch (Exception exception)
			{
				PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
				NotifyOfPropertyChange(() => LaserIntensity);
			}
			finally
			{
				BusyIndicatorService.HideBusyIndicator();
			}
		}
		#endregion

		/// <summary>
		/// When disposing, all eight command references are dropped, since their delegates point at
		/// this instance's handlers. The base Dispose is then called in both cases.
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
				ReflectionFilterChangedCommand = null;
				ReflectionFilterValueChangedCommand = null;
				LaserIntensityChangedCommand = null;
			}

			base.Dispose(disposing);
		}
	}
}
