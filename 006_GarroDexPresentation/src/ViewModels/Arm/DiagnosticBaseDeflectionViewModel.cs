/*
 * Runs the base deflection diagnostic plot for one device. StartReadingData optionally selects the
 * device, checks it is loaded and connected, starts the deflection manager, records the device
 * type, enables the controls, and only then subscribes to the manager's update and point-taken
 * events. Point-taken events switch between an idle overview state and a measuring state. While
 * measuring, each update moves the last-point marker and in-range updates are queued into
 * ListOfPoints for the scatter series. Closing detaches the handlers and stops the manager if it
 * was started, and Dispose releases the manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Velnonor.Ux.DataModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Core.Collections;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Views;
using OxyPlot.Series;
using Serilog;
using ILogger = Serilog.ILogger;
using IBaseDeflectionManager = GarroDex.Presentation.Services.IBaseDeflectionManager;
using BaseDeflectionUpdateEventArgs = GarroDex.Presentation.Services.BaseDeflectionUpdateEventArgs;
using BaseDeflectionPointTakenEventArgs = GarroDex.Presentation.Services.BaseDeflectionPointTakenEventArgs;

namespace GarroDex.Presentation.ViewModels.Arm
{
    [View(typeof(DeviceHeaderView), Context = "Header")]
    public class DiagnosticBaseDeflectionViewModel : GraphicBaseViewModel, IHelpContext
    {
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IPromptManager _promptManager;
        /// <summary>
        /// Not readonly because Dispose disposes it and sets it to null.
        /// </summary>
        private IBaseDeflectionManager _baseDeflectionManager;
        private readonly IDeviceManager _deviceManager;
        private bool _isFirstPointMeasured;
        private bool _isCircleAnnotationInSpec;
        /// <summary>
        /// Holds the plotted points; InitializeGraphSettings creates it with a capacity of
        /// MaxNumberOfSamples, and ResetPlotData clears it.
        /// </summary>
        private ObservableCircularBuffer<ScatterPoint> _listOfPoints;
        private GarroDexModel _deviceType;
        private readonly ILogger _logger;
        private string _instructions;

        public DiagnosticBaseDeflectionViewModel(
            IPromptManager promptManager, IBusyIndicatorService busyIndicatorService,
            IBaseDeflectionManager baseDeflectionManager, IDeviceManager deviceManager)
        {
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _baseDeflectionManager = baseDeflectionManager;
            _deviceManager = deviceManager;

            _logger = Log.ForContext<DiagnosticBaseDeflectionViewModel>();

            Title = Resources.DiagnosticsBaseDeflectionTitle;

            Instructions = Resources.DiagnosticBaseDeflectionOverview;

            BreadCrumbItems = new ObservableCollection<BreadCrumbItem>
            {
                new BreadCrumbItem()
                {
                    Description = Resources.DiagnosticsBaseDeflectionBreadCrumbTitle,
                    IsChecked = true
                }
            };

            GoBackCommand = new RelayCommand(CloseBaseDeflection);
        }

        public string Instructions
        {
            get => _instructions;
            set => Set(ref _instructions, value);
        }

        public bool IsFirstPointMeasured
        {
            get => _isFirstPointMeasured;

            private set
            {
                if (value.Equals(_isFirstPointMeasured)) return;

                _isFirstPointMeasured = value;
                NotifyOfPropertyChange(() => IsFirstPointMeasured);
            }
        }

        public bool IsCircleAnnotationInSpec
        {
            get { return _isCircleAnnotationInSpec; }

            private set
            {
                if (value == _isCircleAnnotationInSpec) return;

                _isCircleAnnotationInSpec = value;
                NotifyOfPropertyChange();
            }
        }

        public ObservableCircularBuffer<ScatterPoint> ListOfPoints
        {
            get { return _listOfPoints; }

            private set
            {
                _listOfPoints = value;
                NotifyOfPropertyChange(() => ListOfPoints);
            }
        }

        /// <summary>
        /// Changing the type also notifies the two derived arm flags so bindings on them refresh.
        /// </summary>
        public GarroDexModel DeviceType
        {
            get { return _deviceType; }

            private set
            {
                _deviceType = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => IsEdgeArm);
                NotifyOfPropertyChange(() => IsWallEArm);
            }
        }

        public bool IsEdgeArm => DeviceType == GarroDexModel.Edge;

        /// <summary>
        /// These five models are the same group DeviceToolsViewModel treats as network-capable over
        /// Usb.
        /// </summary>
        public bool IsWallEArm => DeviceType == GarroDexModel.Edge6Ft || DeviceType == GarroDexModel.EdgeHd9Ft ||
                                  DeviceType == GarroDexModel.EdgeHd || DeviceType == GarroDexModel.EdgeHd6Ft ||
                                  DeviceType == GarroDexModel.Edge8Ft;

        public RelayCommand GoBackCommand { get; set; }

        /// <summary>
        /// With tryToConnectToDevice false, as DeviceToolsViewModel passes, no selection happens
        /// and validation alone decides whether the device is usable.
        /// </summary>
        public override async Task<bool> StartReadingData(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Load DiagnosticBaseDeflection");

                if (tryToConnectToDevice)
                {
                    await _deviceManager.SelectDevice(deviceSerialNumber);
                }

                _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
                DeviceSerialNumber = deviceSerialNumber;

                // A false start shows the starting error and returns false; the finally block
                // still hides the busy indicator.
                if (!await _baseDeflectionManager.Start(deviceSerialNumber))
                {
                    _logger.Error("Plot information is unavailable.");

                    _promptManager.ShowPrompt(new Prompt(Resources.DiagnosticBaseDeflectionErrorStarting,
                        PromptCategory.Error));

                    return false;
                }

                DeviceType = _deviceManager.DeviceType;
                // IsControlEnable marks a successful start; OnDeactivate stops the manager only
                // when it is set.
                IsControlEnable = true;
            }
            catch (Exception expectedException)
            {
                _promptManager.ShowPrompt(new Prompt(expectedException.Message, PromptCategory.Error));
                return false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            // Handlers attach only after the try block succeeds, so a failed start never receives
            // updates.
            _baseDeflectionManager.BaseDeflectionUpdate += BaseDeflectionManagerOnBaseDeflectionUpdate;
            _baseDeflectionManager.BaseDeflectionPointTaken += BaseDeflectionManagerOnPointMeasured;

            return true;
        }

        public void CloseBaseDeflection()
        {
            Close();
        }

        /// <summary>
        /// Returns to the idle overview state; ListOfPoints must already exist, which
        /// InitializeGraphSettings provides.
        /// </summary>
        public void ResetPlotData()
        {
            Instructions = Resources.DiagnosticBaseDeflectionOverview;
            IsFirstPointMeasured = false;
            IsCircleAnnotationInSpec = true;
            IsLastPointWithinActualRange = true;
            LastPointX = 0;
            LastPointY = 0;
            ListOfPoints.Clear();
        }

        private void BaseDeflectionManagerOnBaseDeflectionUpdate(object sender, BaseDeflectionUpdateEventArgs e)
        {
            // Updates before the first measured point are dropped, so neither the marker nor the
            // buffer moves while idle.
            if (!IsFirstPointMeasured)
            {
                return;
            }

            IsCircleAnnotationInSpec = e.InSpec;
            IsLastPointWithinActualRange = e.InRange;
            LastPointX = e.X;
            LastPointY = e.Y;

            // Out-of-range updates still move the marker and spec flags but are not added to the
            // plotted points.
            if (!e.InRange) return;

            // Value records the spec result per point, 0 for in spec and 1 for out of spec.
            ListOfPoints.Enqueue(new ScatterPoint(e.X, e.Y)
            {
                Value = e.InSpec ? 0 : 1
            });
        }

        private void BaseDeflectionManagerOnPointMeasured(object sender, BaseDeflectionPointTakenEventArgs e)
        {
            // A button value of 1 ends measuring and restores the overview text; any other value
            // clears the plot and starts a new measurement.
            if (e.ButtonClicked == 1)
            {
                IsFirstPointMeasured = false;
                Instructions = Resources.DiagnosticBaseDeflectionOverview;
            }
            else
            {
                ResetPlotData();
                Instructions = Resources.DiagnosticBaseDeflectionInstructions;
                IsFirstPointMeasured = true;
            }
        }

        /// <summary>
        /// Plot defaults: up to 2600 samples, X from -40 to 40 and Y from -20 to 20 with grid steps
        /// of 5, and a threshold of 10.
        /// </summary>
        protected override void InitializeGraphSettings()
        {
            MaxNumberOfSamples = 2600;
            ListOfPoints = new ObservableCircularBuffer<ScatterPoint>(MaxNumberOfSamples);
            IsCircleAnnotationInSpec = true;
            IsLastPointWithinActualRange = true;
            LastPointX = 0;
            LastPointY = 0;
            UnitX = 5;
            UnitY = 5;
            BoundXMax = 40;
            BoundXMin = -40;
            BoundYMax = 20;
            BoundYMin = -20;
            Threshold = 10;
        }

        /// <summary>
        /// The stop call is awaited before base.OnDeactivate, so the base deactivation runs only
        /// after the manager has stopped.
        /// </summary>
        protected override async void OnDeactivate(bool close)
        {
            if (close)
            {
                _baseDeflectionManager.BaseDeflectionUpdate -= BaseDeflectionManagerOnBaseDeflectionUpdate;
                _baseDeflectionManager.BaseDeflectionPointTaken -= BaseDeflectionManagerOnPointMeasured;

                if (IsControlEnable)
                {
                    await _baseDeflectionManager.StopWithNoReturnAndValidations(DeviceSerialNumber);
                }
            }

            base.OnDeactivate(close);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            GoBackCommand = null;

            // The null check and reset let Dispose run more than once without disposing the
            // manager twice.
            if (_baseDeflectionManager != null)
            {
                _baseDeflectionManager.Dispose();
                _baseDeflectionManager = null;
            }
        }

        public string HelpTopic => "Diagnostics";
    }
}
