/*
 * Drives a live tilt diagnostic. StartReadingData can first select the device, then checks that it
 * is loaded and connected and starts the tilt manager, and only then subscribes to TiltUpdate.
 * Each update goes through AddNewPoint, which scales the angles by PointDrawScale, keeps them in
 * the last-point properties and enqueues a ScatterPoint flagged 1 or 0 by whether its distance
 * from the origin exceeds Threshold. InitializeGraphSettings sets up the point buffer and axis
 * bounds. Closing unsubscribes and stops the tilt manager if it was started, and Dispose releases
 * the buffer and the tilt manager.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Core.Collections;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Views;
using OxyPlot.Series;
using TiltUpdateEventArgs = GarroDex.Presentation.Services.TiltUpdateEventArgs;
using ITiltManager = GarroDex.Presentation.Services.ITiltManager;

namespace GarroDex.Presentation.ViewModels.Arm
{
    [View(typeof(DeviceHeaderView), Context = "Header")]
    public class DiagnosticTiltViewModel : GraphicBaseViewModel, IHelpContext
    {
        #region Fields

        /// <summary>
        /// Holds the scaled plot points. It is created in InitializeGraphSettings with capacity
        /// MaxNumberOfSamples, is null until then, and is cleared and nulled again in Dispose.
        /// </summary>
        private ObservableCircularBuffer<ScatterPoint> _listOfPoints;
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private ITiltManager _tiltManager;
        private readonly IDeviceManager _deviceManager;
        private double _graphLastPointX;
        private double _graphLastPointY;
        private GarroDexModel _deviceType;
        private readonly Serilog.ILogger _logger;

        #endregion

        #region Ctor

        public DiagnosticTiltViewModel(IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService,
            ITiltManager tiltManager,
            IDeviceManager deviceManager)
        {
            _logger = Serilog.Log.ForContext(GetType());
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _tiltManager = tiltManager;
            _deviceManager = deviceManager;
            Title = Properties.Resources.DiagnosticsTiltTitle;
            BreadCrumbItems = new System.Collections.ObjectModel.ObservableCollection<Velnonor.Ux.DataModels.BreadCrumbItem> { new Velnonor.Ux.DataModels.BreadCrumbItem { Description = Properties.Resources.DiagnosticsTiltBreadCrumbTitle, IsChecked = true } };
            // Starts at Unknown, so IsEdgeArm and IsWallEArm are both false until StartReadingData
            // reads the real type from the device manager.
            DeviceType = GarroDexModel.Unknown;
            GoBackCommand = new RelayCommand(CloseTilt);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Factor by which the diagnostics coordinates should be scaled before being included in the plot. 
        /// </summary>
        public double PointDrawScale => 100;

        public double GraphLastPointX
        {
            get => _graphLastPointX;
            set => Set(ref _graphLastPointX, value);
        }

        public double GraphLastPointY
        {
            get => _graphLastPointY;
            set => Set(ref _graphLastPointY, value);
        }

        public ObservableCircularBuffer<ScatterPoint> ListOfPoints
        { get => _listOfPoints; private set => Set(ref _listOfPoints, value); }

        public GarroDexModel DeviceType
        {
            get => _deviceType;
            private set
            {
                // Set returns false when the value is unchanged, so the two derived flags are
                // re-notified only on a real change.
                if (!Set(ref _deviceType, value))
                    return;
                NotifyOfPropertyChange(() => IsEdgeArm);
                NotifyOfPropertyChange(() => IsWallEArm);
            }
        }

        public bool IsEdgeArm => DeviceType == GarroDexModel.Edge;
        /// <summary>
        /// A device can be neither this nor Edge, for example while DeviceType is still Unknown.
        /// </summary>
        public bool IsWallEArm => DeviceType == GarroDexModel.WalleAAx || DeviceType == GarroDexModel.WalleAAxCc || DeviceType == GarroDexModel.WalleCAx || DeviceType == GarroDexModel.WalleCAxCc || DeviceType == GarroDexModel.WalleA99;

        public RelayCommand GoBackCommand { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Start DiagnosticTilt and subscribe to the tilt updates of the device
        /// </summary>
        public override async Task<bool> StartReadingData(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {
            // The indicator is hidden in finally, so every exit clears it, including the early
            // false return and a caught exception.
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information("Load DiagnosticTilt");

                if (tryToConnectToDevice)
                    await _deviceManager.SelectDevice(deviceSerialNumber);

                // This runs after the optional selection, so the device chosen by SelectDevice is
                // the one checked. Any exception here becomes an error prompt with its message,
                // and the method returns false.
                _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

                DeviceSerialNumber = deviceSerialNumber;

                if (!await _tiltManager.Start(deviceSerialNumber))
                {
                    _logger.Error("Plot information is unavailable.");
                    _promptManager.ShowPrompt(new Prompt(Properties.Resources.DiagnosticTiltErrorStarting, PromptCategory.Error));
                    return false;
                }

                DeviceType = _deviceManager.DeviceType;
                // IsControlEnable is set only after the tilt manager has started, and OnDeactivate
                // uses it to decide whether a stop is needed.
                IsControlEnable = true;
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

            // Only the success path reaches this subscription, because every failure returns
            // earlier, so updates are never plotted for a device whose tilt reading did not start.
            _tiltManager.TiltUpdate += DiagnosticTiltCoordinatesChanged;
            
            return true;
        }

        public void CloseTilt()
        {
            Close();
        }

        public void ResetPlotData()
        {
            // Relies on InitializeGraphSettings having created the buffer; before that, or after
            // Dispose, ListOfPoints is null.
            ListOfPoints.Clear();
            LastPointX = 0;
            LastPointY = 0;
            GraphLastPointX = 0;
            GraphLastPointY = 0;
        }

        #endregion

        #region Private Methods

        private void DiagnosticTiltCoordinatesChanged(object sender, TiltUpdateEventArgs e)
        {
            AddNewPoint(e.AngleX, e.AngleY);
        }

        protected override void InitializeGraphSettings()
        {
            MaxNumberOfSamples = 2600;
            // The buffer capacity is read from MaxNumberOfSamples, so that assignment must come
            // first.
            ListOfPoints = new ObservableCircularBuffer<ScatterPoint>(MaxNumberOfSamples);
            UnitX = 5;
            UnitY = 5;
            BoundXMax = 15;
            BoundXMin = -15;
            BoundYMax = 10;
            BoundYMin = -10;
            // Threshold is compared in plot units after the 100x scaling, so 5 here matches a raw
            // tilt magnitude of 0.05.
            Threshold = 5;
        }

        private void AddNewPoint(double x, double y)
        {
            LastPointX = x;
            LastPointY = y;
            GraphLastPointX = x * PointDrawScale;
            GraphLastPointY = y * PointDrawScale;

            // Example: angles 0.03 and 0.04 scale to 3 and 4, giving a displacement of 5. That is
            // not greater than Threshold 5, so the point gets Value 0, while 0.04 and 0.04 give
            // about 5.66 and Value 1.
            var displacement = Math.Sqrt((GraphLastPointX * GraphLastPointX) + (GraphLastPointY * GraphLastPointY));

            ListOfPoints.Enqueue(new ScatterPoint(GraphLastPointX, GraphLastPointY) { Value = displacement > Threshold ? 1 : 0 });
        }

        /// <inheritdoc />
        protected override async void OnDeactivate(bool close)
        {
            if (close)
            {
                // Unsubscribing before the stop keeps late updates from being added while the
                // manager shuts down.
                _tiltManager.TiltUpdate -= DiagnosticTiltCoordinatesChanged;
                // Skipped when StartReadingData never succeeded, so a tilt manager that was not
                // started is not stopped.
                if (IsControlEnable)
                    await _tiltManager.StopWithNoReturnAndValidations(DeviceSerialNumber);
            }

            base.OnDeactivate(close);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            GoBackCommand = null;
            if (_listOfPoints != null)
            {
                _listOfPoints.Clear();
                _listOfPoints = null;
            }

            if (_tiltManager != null)
            {
                // The injected tilt manager is disposed here, so this view model cannot plot again
                // after Dispose.
                _tiltManager.Dispose();
                _tiltManager = null;
            }
        }
        #endregion

        #region Implementation of IHelpContext

        public string HelpTopic => "Diagnostics";

        #endregion

    }
}
