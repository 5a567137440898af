/*
 * Shows live and historical temperature curves for up to nine sensors of the selected device, and
 * exports a full temperature report to a CSV file. The constructor builds nine fixed series and
 * applies the current elapsed-time range, which sets how many samples are kept and how often the
 * device is polled. StartReadingData works out the sensor count from the device model, loads the
 * history, fits the Y axis to it and starts a polling loop that puts each new reading at the front
 * of every series. A single CancellationTokenSource field owns that loop: Start creates it and
 * Stop cancels and clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using GarroDex.Interfaces;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Views;
using Velnonor.Ux.DataModels;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Arm
{
    /// <summary>
    /// The DeviceHeaderView is attached with the "Header" context.
    /// </summary>
    [View(typeof(DeviceHeaderView), Context = "Header")]
    public class DiagnosticTemperatureGraphViewModel : GraphicElapseTimeBaseViewModel,
        IHelpContext

    {
        #region Fields

        /// <summary>
        /// A non-null value means a monitoring loop is running. StartMonitoringDeviceTemperature
        /// refuses to create a second loop while it is set, and StopMonitoringDeviceTemperature
        /// cancels it and resets it to null so that a later start can create a new one.
        /// </summary>
        private CancellationTokenSource _monitorDeviceTemeperatureCancellationToken;

        /// <summary>
        /// These injected services are only stored here and are used by the loading, monitoring and
        /// report methods below.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IFileManager _fileManager;

        /// <summary>
        /// SetPlotSamplesSettingsByElapsedTimeRange writes this backing field directly, so no
        /// change notification is raised at that point. SetElapsedTimeAxisSettigs raises the
        /// notification afterwards.
        /// </summary>
        private int _temperatureRefreshMillisecondsDelay;

        /// <summary>
        /// These are the default Y-axis bounds. SetTemperatureAxisRange only ever widens the axis
        /// beyond 20–30 and never narrows it inside this band.
        /// </summary>
        private const float MinimumDefaultAxixTemperature = 20;
        private const float MaximumDefaultAxixTemperature = 30;

        #endregion

        #region Initialization

        /// <summary>
        /// The constructor only stores services and prepares the empty graph. No device is
        /// contacted until StartReadingData runs.
        /// </summary>
        public DiagnosticTemperatureGraphViewModel(IDeviceManager deviceManager,
            IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService,
            IFileManager fileManager,
            INavigationService navigationService)
        {
            _deviceManager = deviceManager;
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _fileManager = fileManager;
            NavigationService = navigationService;

            Title = Resources.DiagnosticsTemperatureGraphTitle;

            BreadCrumbItems =
                new System.Collections.ObjectModel.ObservableCollection<BreadCrumbItem>
                {
                    new BreadCrumbItem
                    {
                        Description = Resources.DiagnosticsTemperatureGraphBreadCrumbTitle,
                        IsChecked   = true
                    },
                };

            // This must run before any data is loaded, because it creates the nine series that
            // every other method indexes into. It also sets the sample count and refresh delay for
            // the initial range.
            InitializeGraphSettings();

            GenerateReportCommand = new RelayCommand(GenerateReport);
            // Closing only goes through Close(). The OnDeactivate override stops the polling loop
            // when the view is deactivated.
            GoBackCommand = new RelayCommand(() => Close());
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the navigation service.
        /// </summary>
        public INavigationService NavigationService { get; private set; }

        /// <summary>
        /// Gets the number of Temperature Sensors for the selected arm.
        /// </summary>
        public int DeviceNumberOfTemperatureSensors { get; private set; }

        /// <summary>
        /// Gets the model of the selected arm.
        /// </summary>
        public GarroDexModel DeviceType { get; private set; }

        /// <summary>
        /// Gets or sets the temperature refresh interval.
        /// </summary>
        public int TemperatureRefreshMillisecondsDelay
        {
            get => _temperatureRefreshMillisecondsDelay;
            set
            {
                if (value.Equals(_temperatureRefreshMillisecondsDelay)) return;
                _temperatureRefreshMillisecondsDelay = value;
                NotifyOfPropertyChange(() => TemperatureRefreshMillisecondsDelay);
            }
        }

        /// <summary>
        /// Gets the maximum number of samples visualized in the temperature graph.
        /// </summary>
        public int TemperatureMaxNumberOfSamples { get; private set; }

        /// <summary>
        /// Gets or sets the generate report command.
        /// </summary>
        public RelayCommand GenerateReportCommand { get; set; }

        /// <summary>
        /// Gets or sets the go back command.
        /// </summary>
        public RelayCommand GoBackCommand { get; set; }


        #endregion

        #region Methods

        /// <inheritdoc />
        public override async Task<bool> StartReadingData(string deviceSerialNumber,
            bool tryToConnectToDevice = false)
        {
            // The busy indicator is hidden in the finally block, so it is cleared on every exit,
            // including the early return when the history fails to load.
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                Log.ForContext<DiagnosticTemperatureGraphViewModel>()
                    .Information("Load DiagnosticTemperature");

                // A device is selected only when the caller asks for it. Otherwise the device is
                // expected to be loaded and connected already, which the next call checks.
                if (tryToConnectToDevice) await _deviceManager.SelectDevice(deviceSerialNumber);

                _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

                DeviceType = _deviceManager.DeviceType;

                // The five listed models get two sensors more than their encoder count, BuildIt is
                // fixed at 8, and every other model has one sensor per encoder. For example, a
                // listed model with 6 encoders gives 8 sensors, and one with 7 encoders gives 9,
                // which uses every series.
                DeviceNumberOfTemperatureSensors =
                    DeviceType == GarroDexModel.CMM6550 || DeviceType == GarroDexModel.CXABA ||


                    DeviceType == GarroDexModel.Edge9538 || DeviceType == GarroDexModel.Cobalt
                    || DeviceType == GarroDexModel.Lancer
                    ? _deviceManager.DeviceNumberOfEncoders + 2
                    : DeviceType == GarroDexModel.BuildIt  ? 8
                    : _deviceManager.DeviceNumberOfEncoders;

                // Series 0–5 keep their default state, and only the last three depend on the
                // sensor count. With 8 sensors, series 6 and 7 are active and series 8 is not.
                SeriesList[6].IsActive = DeviceNumberOfTemperatureSensors > 6;
                SeriesList[7].IsActive = DeviceNumberOfTemperatureSensors > 7;
                SeriesList[8].IsActive = DeviceNumberOfTemperatureSensors > 8;

                if (DeviceType == GarroDexModel.CMM6550 || DeviceType == GarroDexModel.CXABA
                    || DeviceType == GarroDexModel.Edge9538 || DeviceType == GarroDexModel.Cobalt 
                    || DeviceType == GarroDexModel.Lancer)
                {
                    // For the five listed models, the last used series gets the Encoder8 legend.
                    // With 8 sensors this is index 7 (Id "7"), and with 9 sensors it is index 8.
                    SeriesList[DeviceNumberOfTemperatureSensors - 1].Description =
                        Resources.PlotTemperatureSeriesEncoder8Legend;
                }

                // The history must be loaded before the axis range is fitted, because the range is
                // computed from these samples. On failure, LoadTemperatureHistoryData has already
                // shown its prompt, so the method returns false without starting the base reading
                // or the monitoring loop.
                if (!await LoadTemperatureHistoryData(deviceSerialNumber)) return false;

                SetTemperatureAxisRange();

                await base.StartReadingData(deviceSerialNumber);

                // Monitoring starts last so that live readings are inserted in front of the loaded
                // history. If monitoring is already active, this call does nothing.
                StartMonitoringDeviceTemperature();

                return true;
            }
            catch (Exception ex)
            {
                // Any exception raised while selecting, validating or reading is shown as an error
                // prompt, and false is returned.
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                return false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Closes the temperature graph.
        /// </summary>
        public void CloseTemperatureGraph()
        {
            Close();
        }

        /// <summary>
        /// Reloads the temperature history and the axis settings for the new elapsed time range.
        /// </summary>
        public async void ElapsedTimeRangeChanged(ElapsedTimeRangeEnum newElepsedTimeRange)
        {
            // The loop is stopped first so that it cannot insert samples while the series are
            // being cleared and refilled for the new range.
            StopMonitoringDeviceTemperature();

            // This must precede the reload, which uses the new sample count and delay. For
            // example, switching to the last half hour requests 900 samples at a value of 2000 /
            // 1000 = 2.
            SetPlotSamplesSettingsByElapsedTimeRange(newElepsedTimeRange);
            await LoadTemperatureHistoryData(DeviceSerialNumber);
            // The axis settings are applied after the data is loaded. This also raises the
            // notification for the refresh delay that the previous step changed silently.
            SetElapsedTimeAxisSettigs(newElepsedTimeRange);

            StartMonitoringDeviceTemperature();
        }

        /// <summary>
        /// Starts the temperature monitoring task, while monitoring is not already active.
        /// </summary>
        /// <returns><see langword="true" /> if the temperature monitoring was not already active.</returns>
        public bool StartMonitoringDeviceTemperature()
        {
            // A second call while a loop is running is refused here, so at most one loop is
            // started through this method.
            if (_monitorDeviceTemeperatureCancellationToken != null) return false;
            _monitorDeviceTemeperatureCancellationToken = new CancellationTokenSource();
            // MonitorDeviceTemperature is async void and is not awaited, so this method returns as
            // soon as the loop reaches its first await.
            MonitorDeviceTemperature(_monitorDeviceTemeperatureCancellationToken.Token);

            return true;
        }

        /// <summary>
        /// Stops the temperature monitoring task, while monitoring is active.
        /// </summary>
        /// <returns><see langword="true" /> if the temperature monitoring was active.</returns>
        public bool StopMonitoringDeviceTemperature()
        {
            if (_monitorDeviceTemeperatureCancellationToken == null) return false;
            // Cancelling wakes the loop's pending Task.Delay, and the loop then exits. Setting the
            // field to null lets StartMonitoringDeviceTemperature create a fresh source.
            if (!_monitorDeviceTemeperatureCancellationToken.IsCancellationRequested)
                _monitorDeviceTemeperatureCancellationToken.Cancel();
            _monitorDeviceTemeperatureCancellationToken = null;

            return true;
        }

        /// <summary>
        /// Loads the temperature history data from the device, represented by the <paramref name="armSerialNumber" />.
        /// </summary>
        /// <param name="armSerialNumber">Serial number of the device.</param>
        /// <returns><see langword="true"/> if the temperature history data was loaded from the device.</returns>
        private async Task<bool> LoadTemperatureHistoryData(string armSerialNumber)
        {
            try
            {
                // The third argument is the delay in whole seconds by integer division: 1000 ms
                // gives 1, 2000 gives 2 and 60000 gives 60.
                var temperatureHistory = await _deviceManager.GetDeviceTemperatureHistoryDataAsync(
                    armSerialNumber,
                    TemperatureMaxNumberOfSamples,
                    TemperatureRefreshMillisecondsDelay / 1000);

                // Only series that have both a sensor and returned data are refilled. If the
                // device returns fewer arrays than sensors, the remaining series keep their old
                // samples.
                for (var i = 0;
                    i < Math.Min(DeviceNumberOfTemperatureSensors, temperatureHistory.Length);
                    i++)
                {
                    // Each series is cleared before it is refilled, so switching ranges replaces
                    // the history rather than appending to it.
                    SeriesList[i].Samples.Clear();
                    // Samples whose value is -1000 (within 0.001) are left out of the plotted
                    // series.
                    SeriesList[i].Samples.AddRange(temperatureHistory[i]
                        .Where(x => Math.Abs(x.SampleValue - -1000d) > 0.001));
                }

                return true;
            }
            catch (Exception ex)
            {
                // The error is shown here, and the caller only receives false.
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                return false;
            }
        }

        /// <summary>
        /// Sets the temperature Y axis in function of the history values.
        /// </summary>
        private void SetTemperatureAxisRange()
        {
            // Only the series in use are considered, so inactive series cannot stretch the axis.
            var graphTemperatureValues = SeriesList.GetRange(0, DeviceNumberOfTemperatureSensors)
                .SelectMany(x => x.Samples.Select(y => y.SampleValue)).ToList();

            // When there are no samples, the Y bounds stay at their current values.
            if (graphTemperatureValues.Any())
            {
                // The data range is padded by 1 on each side and then merged with the 20–30
                // default band. For example, values from 18.5 to 27 give 17.5 and 28, so the
                // bounds become 17.5 to 30.
                var minHistoryValue = graphTemperatureValues.Min() - 1;
                var maxHistoryValue = graphTemperatureValues.Max() + 1;

                BoundYMax = Math.Max(MaximumDefaultAxixTemperature, maxHistoryValue);
                BoundYMin = Math.Min(MinimumDefaultAxixTemperature, minHistoryValue);
            }
        }

        /// <summary>
        /// Monitors the device temperature with the specified <paramref name="ct" />.
        /// </summary>
        /// <param name="ct">The cancellation token.</param>
        private async void MonitorDeviceTemperature(CancellationToken ct)
        {
            // The flag limits error prompts to one per run of consecutive failures. It resets
            // after a successful read, so a later failure shows a prompt again.
            var errorMsgWasPrompt = false;
            // The token is checked at the top of each pass, and Task.Delay also observes it. A
            // cancel during a device read therefore still lets that pass finish.
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var graphTemperatureData =
                        await _deviceManager.GetDeviceLastTemperatureDataAsync(DeviceSerialNumber);

                    errorMsgWasPrompt = false;

                    for (var i = 0;
                        i < Math.Min(DeviceNumberOfTemperatureSensors,
                            graphTemperatureData.Length);
                        i++)
                    {
                        // The newest sample goes to index 0 and the oldest sits at the end. The
                        // series is trimmed to TemperatureMaxNumberOfSamples before the insert,
                        // and this trim runs even when the new reading is then skipped.
                        if (SeriesList[i].Samples.Count >= TemperatureMaxNumberOfSamples)
                            SeriesList[i].Samples.RemoveAt(SeriesList[i].Samples.Count - 1);

                        // A reading of -1000 (within 0.001) is not inserted, which matches the
                        // filter used when loading history.
                        if (Math.Abs(graphTemperatureData[i].SampleValue - -1000) > 0.001)
                            SeriesList[i].Samples.Insert(0, graphTemperatureData[i]);
                    }
                }
                catch (Exception ex)
                {
                    if (!errorMsgWasPrompt)
                        _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));

                    errorMsgWasPrompt = true;
                }

                try
                {
                    // A cancellation during the wait raises OperationCanceledException, which ends
                    // the loop at once instead of waiting for the next check.
                    await Task.Delay(TemperatureRefreshMillisecondsDelay, ct);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Initializes the graph settings.
        /// </summary>
        private void InitializeGraphSettings()
        {
            // The series order fixes the indexes used everywhere else: index 0 is the base sensor
            // and indexes 1–8 are encoders 1–8.
            SeriesList = new List<GraphSeriesViewModel>
            {
                new GraphSeriesViewModel
                {
                    Id = "Base",
                    Description = Resources.PlotTemperatureSeriesBaseLegend,
                    Color = Colors.Red
                },
                new GraphSeriesViewModel
                {
                    Id = "1",
                    Description = Resources.PlotTemperatureSeriesEncoder1Legend,
                    Color = Colors.Purple
                },
                new GraphSeriesViewModel
                {
                    Id = "2",
                    Description = Resources.PlotTemperatureSeriesEncoder2Legend,
                    Color = Colors.Green
                },
                new GraphSeriesViewModel
                {
                    Id = "3",
                    Description = Resources.PlotTemperatureSeriesEncoder3Legend,
                    Color = Colors.DeepSkyBlue
                },
                new GraphSeriesViewModel
                {
                    Id = "4",
                    Description = Resources.PlotTemperatureSeriesEncoder4Legend,
                    Color = Colors.Coral
                },
                new GraphSeriesViewModel
                {
                    Id = "5",
                    Description = Resources.PlotTemperatureSeriesEncoder5Legend,
                    Color = Colors.Yellow
                },
                new GraphSeriesViewModel
                {
                    Id = "6",
                    Description = Resources.PlotTemperatureSeriesEncoder6Legend,
                    Color = Colors.CadetBlue
                },
                new GraphSeriesViewModel
                {
                    Id = "7",
                    Description = Resources.PlotTemperatureSeriesEncoder7Legend,
                    Color = Colors.DarkBlue
                },
                new GraphSeriesViewModel
                {
                    Id = "8",
                    Description = Resources.PlotTemperatureSeriesEncoder8Legend,
                    Color = Colors.Thistle
                }
            };

            // The Y axis starts at the 20–30 default band with a unit of 2, until
            // SetTemperatureAxisRange widens it from the loaded data.
            UnitY = 2;
            BoundYMax = MaximumDefaultAxixTemperature;
            BoundYMin = MinimumDefaultAxixTemperature;

            // Whatever SelectedElapsedTimeRange holds at construction decides the initial sample
            // count, delay and axis.
            SetPlotSamplesSettingsByElapsedTimeRange(SelectedElapsedTimeRange);
            SetElapsedTimeAxisSettigs(SelectedElapsedTimeRange);

            // Each of these three ranges has a case in both switch statements below.
            AvailablElapsedTimeRanges = new List<ElapsedTimeRangeEnum>
            {
                ElapsedTimeRangeEnum.LastFiveMinutes,
                ElapsedTimeRangeEnum.LastHalfAnHour,
                ElapsedTimeRangeEnum.LastTwentyFourHours
            };
        }

        /// <summary>
        /// Sets the plot samples settings by elapsed time range.
        /// </summary>
        private void SetPlotSamplesSettingsByElapsedTimeRange(ElapsedTimeRangeEnum newElepsedTimeRange)
        {
            // Each range keeps count × delay equal to its time span: 300 × 1 s = 5 min, 900 × 2 s
            // = 30 min and 1440 × 60 s = 24 h. A value without a case leaves the previous settings
            // unchanged.
            switch (newElepsedTimeRange)
            {
                case ElapsedTimeRangeEnum.LastFiveMinutes:
                    TemperatureMaxNumberOfSamples = 300;
                    _temperatureRefreshMillisecondsDelay = 1000;
                    break;
                case ElapsedTimeRangeEnum.LastHalfAnHour:
                    TemperatureMaxNumberOfSamples = 900;
                    _temperatureRefreshMillisecondsDelay = 2000;
                    break;
                case ElapsedTimeRangeEnum.LastTwentyFourHours:
                    TemperatureMaxNumberOfSamples = 1440;
                    _temperatureRefreshMillisecondsDelay = 60000;
                    break;
            }
        }

        /// <summary>
        /// Sets the elapsed time axis bind source and settings.
        /// </summary>
        private void SetElapsedTimeAxisSettigs(ElapsedTimeRangeEnum newElepsedTimeRange)
        {
            switch (newElepsedTimeRange)
            {
                case ElapsedTimeRangeEnum.LastFiveMinutes:
                    // The axis runs a little past the window on both sides: -301 to 1 seconds
                    // here, -30.2 to 0.2 minutes and -24.2 to 0.2 hours below. The bind property
                    // name is a string that is kept in step with the unit in the axis title.
                    ElapsedTimeAxeMinValue = -301;
                    ElapsedTimeAxeMaxValue = 1;
                    ElapsedTimeAxeMajorStep = 60;
                    ElapsedTimeAxeMinorStep = 15;
                    ElapsedTimeAxeTitle = Resources.PlotElapsedTimeSecondsLegend;
                    ElapsedTimeAxeBindPropName = "ElapsedTimeSeconds";
                    break;
                case ElapsedTimeRangeEnum.LastHalfAnHour:
                    ElapsedTimeAxeMinValue = -30.2;
                    ElapsedTimeAxeMaxValue = 0.2;
                    ElapsedTimeAxeMajorStep = 5;
                    ElapsedTimeAxeMinorStep = 1;
                    ElapsedTimeAxeTitle = Resources.PlotElapsedTimeMinutesLegend;
                    ElapsedTimeAxeBindPropName = "ElapsedTimeMinutes";
                    break;
                case ElapsedTimeRangeEnum.LastTwentyFourHours:
                    ElapsedTimeAxeMinValue = -24.2;
                    ElapsedTimeAxeMaxValue = 0.2;
                    ElapsedTimeAxeMajorStep = 4;
                    ElapsedTimeAxeMinorStep = 1;
                    ElapsedTimeAxeTitle = Resources.PlotElapsedTimeHoursLegend;
                    ElapsedTimeAxeBindPropName = "ElapsedTimeHours";
                    break;
                default:
                    // A range without a case returns here, so neither the notification nor
                    // SelectedElapsedTimeRange is updated.
                    return;
            }

            // This raises the change notification that SetPlotSamplesSettingsByElapsedTimeRange
            // skipped when it wrote the backing field.
            NotifyOfPropertyChange(() => TemperatureRefreshMillisecondsDelay);
            SelectedElapsedTimeRange = newElepsedTimeRange;
        }

        #endregion

        #region Events

        /// <inheritdoc />
        protected override void OnActivate()
        {
            base.OnActivate();
            // Polling restarts on activation only when WasLoadedSuccessfully is set. The base
            // activation runs first.
            if (WasLoadedSuccessfully) StartMonitoringDeviceTemperature();
        }

        /// <inheritdoc />
        protected override void OnDeactivate(bool close)
        {
            // Polling stops before the base deactivation runs.
            if (WasLoadedSuccessfully) StopMonitoringDeviceTemperature();
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Generates the full temperature history report and saves it to a selected file.
        /// </summary>
        private async void GenerateReport()
        {
            // The busy indicator covers the report download as well as the save. The finally block
            // hides it even when the user cancels the file dialog.
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                // The full report is fetched before the user is asked for a file name, so a failed
                // fetch is reported without ever showing the dialog.
                var tempHistoryReport =
                    await _deviceManager.GetDeviceFullTemperatureHistoryReportAsync(DeviceSerialNumber);

                var defaultDirectory =
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                var fileName = _fileManager.SelectFileNameAndPath(
                    Resources.TemperatureGraphReportDefaultName,
                    defaultDirectory,
                    $"{Resources.TemperatureGraphReportFileTypeDesc} (*.csv)|*.csv");

                // An empty or null name means no file was chosen, so nothing is saved.
                if (string.IsNullOrEmpty(fileName)) return;

                // A false result from SaveFile shows the resource error message and skips opening
                // the file.
                if (!_fileManager.SaveFile(fileName, tempHistoryReport))
                {
                    _promptManager.ShowPrompt(new Prompt(
                        Resources.TemperatureGraphSaveReport_ErrorMessage,
                        PromptCategory.Error));

                    return;
                }

                // After a successful save, the file is opened with its default handler.
                _fileManager.OpenFileWithDefaultHandler(fileName);
            }
            catch (Exception ex)
            {
                // This is async void, started from the command, so every exception must be caught
                // here and shown as an error prompt.
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        #endregion

        #region IHelpContext

        /// <summary>
        ///   <para>
        /// Gets the help topic for the view.
        /// </para>
        /// </summary>
        public string HelpTopic => "Temperature";

        #endregion
    }
}
