/*
 * Plots a single temperature-stability series over a fixed 30-minute window and flags whether the
 * latest value lies within ±0.6. The constructor sets up one series, the Y axis of ±1.5, the
 * thresholds, and a one-second refresh that keeps up to 1800 samples (1800 × 1 s = 30 min).
 * StartReadingData appends the stored history and then starts a polling loop. Each poll puts the
 * newest value at the front of the series and recomputes IsTemperatureStable. One
 * CancellationTokenSource field owns the loop, and activation and deactivation pair the start and
 * stop calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Views;
using Velnonor.Ux.DataModels;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Arm
{
    [View(typeof(DeviceHeaderView), Context = "Header")]
    public class DiagnosticTemperatureStabilityGraphViewModel : GraphicElapseTimeBaseViewModel,
        IHelpContext
    {
        #region Fields

        private readonly IDeviceManager _deviceManager;
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;

        private double _maxStableThreshold;
        private double _minStableThreshold;
        /// <summary>
        /// This flag stays false until the first successful poll. After that, only
        /// MonitorDeviceTemperatureStability sets it.
        /// </summary>
        private bool _isTemperatureStable;
        /// <summary>
        /// A non-null value means a stability loop is running. Stop cancels it and resets it to
        /// null so that a new loop can be started.
        /// </summary>
        private CancellationTokenSource _monitorDeviceTemperatureStabilityCancellationToken;

        #endregion

        #region Initialization

        public DiagnosticTemperatureStabilityGraphViewModel(IDeviceManager deviceManager,
            IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService, INavigationService navigationService)
        {
            _deviceManager = deviceManager;
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            NavigationService = navigationService;

            Title = Resources.DiagnosticsTemperatureStabilityGraphTitle;

            BreadCrumbItems =
                new System.Collections.ObjectModel.ObservableCollection<BreadCrumbItem>
                {
                    new BreadCrumbItem
                    {
                        Description =
                            Resources.DiagnosticsTemperatureStabilityGraphBreadCrumbTitle,
                        IsChecked = true
                    },
                };

            // This sets the refresh delay and sample count that StartReadingData passes to the
            // device, so it must run first.
            InitializeGraphSettings();

            GoBackCommand = new RelayCommand(CloseTemperatureStabilityGraph);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the navigation service.
        /// </summary>
        public INavigationService NavigationService { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the Arm temperature is stable. true if stable, false, otherwise.
        /// </summary>
        public bool IsTemperatureStable
        {
            get => _isTemperatureStable;
            set
            {
                if (value.Equals(_isTemperatureStable)) return;
                _isTemperatureStable = value;
                NotifyOfPropertyChange(() => IsTemperatureStable);
            }
        }

        /// <summary>
        /// Gets or sets the maximum stable threshold.
        /// </summary>
        public double MaxStableThreshold
        {
            get => _maxStableThreshold;
            set
            {
                if (value.Equals(_maxStableThreshold)) return;
                _maxStableThreshold = value;
                NotifyOfPropertyChange(() => MaxStableThreshold);
            }
        }

        /// <summary>
        /// Gets or sets the minimum stable threshold.
        /// </summary>
        public double MinStableThreshold
        {
            get => _minStableThreshold;
            set
            {
                if (value.Equals(_minStableThreshold)) return;
                _minStableThreshold = value;
                NotifyOfPropertyChange(() => MinStableThreshold);
            }
        }

        /// <summary>
        /// Gets the temperature stability refresh interval.
        /// </summary>
        public int TemperatureRefreshMillisecondsDelay { get; private set; }

        /// <summary>
        /// Gets the maximum number of samples visualized in the temperature stability graph.
        /// </summary>
        public int TemperatureMaxNumberOfSamples { get; private set; }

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
            // The finally block hides the busy indicator on every exit, including failures.
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                Log.ForContext(GetType())
                    .Information("Load DiagnosticTemperatureStability");

                if (tryToConnectToDevice) await _deviceManager.SelectDevice(deviceSerialNumber);

                _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

                // The third argument is 1000 / 1000 = 1, and 1800 samples are requested.
                var data = await _deviceManager.GetDeviceTemperatureStabilityHistoryDataAsync(
                    deviceSerialNumber,
                    TemperatureMaxNumberOfSamples,
                    TemperatureRefreshMillisecondsDelay / 1000);

                // The history is appended to whatever the series already holds, because the series
                // is not cleared first.
                SeriesList[0].Samples.AddRange(data);

                // Monitoring starts only after the base reading succeeds. Any exception before
                // this point is shown as a prompt and no loop is started.
                await base.StartReadingData(deviceSerialNumber);

                StartMonitoringDeviceTemperatureStability();

                return true;
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                return false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Closes the temperature stability graph.
        /// </summary>
        public void CloseTemperatureStabilityGraph()
        {
            Close();
        }

        /// <summary>
        /// Starts the temperature monitoring task, while monitoring is not already active.
        /// </summary>
        /// <returns><see langword="true" /> if the temperature monitoring was not already active.</returns>
        public bool StartMonitoringDeviceTemperatureStability()
        {
            // A second call while a loop is running returns false without starting another loop.
            if (_monitorDeviceTemperatureStabilityCancellationToken != null) return false;
            _monitorDeviceTemperatureStabilityCancellationToken = new CancellationTokenSource();
            // MonitorDeviceTemperatureStability is async void and is not awaited, so the loop runs
            // on after this method returns.
            MonitorDeviceTemperatureStability(_monitorDeviceTemperatureStabilityCancellationToken
                .Token);

            return true;
        }

        /// <summary>
        /// Stops the temperature stability monitoring task, while monitoring is active.
        /// </summary>
        /// <returns><see langword="true" /> if the temperature monitoring was active.</returns>
        public bool StopMonitoringDeviceTemperatureStability()
        {
            if (_monitorDeviceTemperatureStabilityCancellationToken == null) return false;
            // Cancelling interrupts the loop's pending delay. Clearing the field allows a later
            // restart.
            if (!_monitorDeviceTemperatureStabilityCancellationToken.IsCancellationRequested)
                _monitorDeviceTemperatureStabilityCancellationToken.Cancel();
            _monitorDeviceTemperatureStabilityCancellationToken = null;

            return true;
        }

        /// <summary>
        /// Monitors the device temperature stability with the specified <paramref name="ct" />.
        /// </summary>
        /// <param name="ct">The cancellation token.</param>
        private async void MonitorDeviceTemperatureStability(CancellationToken ct)
        {
            // The first failure in a row shows a prompt and later failures stay silent, until a
            // successful read resets the flag.
            var errorMsgWasPrompt = false;
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var temperatureStability =
                        await _deviceManager.GetDeviceLastTemperatureStabilityDataAsync(
                            DeviceSerialNumber);

                    errorMsgWasPrompt = false;

                    // The series is capped at TemperatureMaxNumberOfSamples by dropping the oldest
                    // sample from the end before the new one goes in at index 0.
                    if (SeriesList[0].Samples.Count >= TemperatureMaxNumberOfSamples)
                        SeriesList[0].Samples.RemoveAt(SeriesList[0].Samples.Count - 1);

                    SeriesList[0].Samples.Insert(0, temperatureStability);

                    // The bounds are inclusive: with ±0.6, a value of 0.6 or -0.6 counts as stable
                    // and 0.61 does not. A failed read leaves the flag unchanged.
                    if (temperatureStability.SampleValue > MaxStableThreshold ||
                        temperatureStability.SampleValue < MinStableThreshold)
                        IsTemperatureStable = false;
                    else
                        IsTemperatureStable = true;
                }
                catch (Exception ex)
                {
                    if (!errorMsgWasPrompt)
                        _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));

                    errorMsgWasPrompt = true;
                }

                try
                {
                    // Cancellation during the wait raises OperationCanceledException, and the loop
                    // exits right away.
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
            // The only series is at index 0, which every other method in this class uses.
            SeriesList = new List<GraphSeriesViewModel>
            {
                new GraphSeriesViewModel()
            };

            // The Y axis spans ±1.5 in steps of 0.5, which leaves room above and below the ±0.6
            // stability band.
            UnitY = 0.5;
            BoundYMax = 1.5;
            BoundYMin = -1.5;
            MaxStableThreshold = 0.6;
            MinStableThreshold = -0.6;

            // The time axis uses the same settings as the last-half-hour range of the temperature
            // graph: minutes from -30.2 to 0.2, with major steps of 5.
            ElapsedTimeAxeBindPropName = "ElapsedTimeMinutes";
            ElapsedTimeAxeMinValue = -30.2;
            ElapsedTimeAxeMaxValue = 0.2;
            ElapsedTimeAxeMajorStep = 5;
            ElapsedTimeAxeMinorStep = 1;
            ElapsedTimeAxeTitle = Resources.PlotElapsedTimeMinutesLegend;
            // With a 1000 ms delay and 1800 samples, the series holds 30 minutes of readings.
            TemperatureRefreshMillisecondsDelay = 1000;
            TemperatureMaxNumberOfSamples = 1800;
            SelectedElapsedTimeRange = ElapsedTimeRangeEnum.LastHalfAnHour;
        }

        #endregion

        #region Events

        /// <inheritdoc />
        protected override void OnDeactivate(bool close)
        {
            // Polling stops before the base deactivation, and only when WasLoadedSuccessfully is
            // set.
            if (WasLoadedSuccessfully) StopMonitoringDeviceTemperatureStability();
            base.OnDeactivate(close);
        }

        /// <inheritdoc />
        protected override void OnActivate()
        {
            base.OnActivate();
            // Polling resumes after the base activation, and only when WasLoadedSuccessfully is
            // set. A second start while a loop runs does nothing.
            if (WasLoadedSuccessfully) StartMonitoringDeviceTemperatureStability();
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
