/*
 * Drives a live two-axis angle plot for one device. StartReadingData shows the busy indicator, can
 * select the device first, validates it and starts the level manager. If that succeeds it records
 * the device type, enables the controls and subscribes to LevelUpdate, so each event moves the
 * plotted point and sets ColorRule. On close, OnDeactivate detaches the handler and stops the
 * manager only if the start had succeeded. Dispose releases the manager. IsEdgeArm and IsWallEArm
 * come from the recorded device type, so bindings can vary by model.
 */
using System;
using System.Threading.Tasks;
using Velnonor.Ux.DataModels;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Views;
using Serilog;
using System.Collections.ObjectModel;
using GarroDex.Interfaces;
using GarroDex.Presentation.Services;
using LevelUpdateEventArgs = GarroDex.Presentation.Services.LevelUpdateEventArgs;
using ILevelManager = GarroDex.Presentation.Services.ILevelManager;

namespace GarroDex.Presentation.ViewModels.Arm
{
    [View(typeof(DeviceHeaderView), Context = "Header")]
    public class DiagnosticLevelViewModel : GraphicBaseViewModel, IHelpContext
    {
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        /// <summary>
        /// Not readonly because Dispose nulls it after disposing it.
        /// </summary>
        private ILevelManager _levelManager;
        private readonly IDeviceManager _deviceManager;
        private double _thumbSize;
        private double _colorRule;
        private GarroDexModel _deviceType;
        private readonly ILogger _logger;

        public DiagnosticLevelViewModel(IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, ILevelManager levelManager, IDeviceManager deviceManager)
        {
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _levelManager = levelManager;
            _deviceManager = deviceManager;
            _logger = Log.ForContext<DiagnosticLevelViewModel>();
            Title = Resources.DiagnosticsLevelTitle;
            BreadCrumbItems = new ObservableCollection<BreadCrumbItem>
            {
                new BreadCrumbItem {Description = Resources.DiagnosticsLevelBreadCrumbTitle, IsChecked = true}
            };
            GoBackCommand = new RelayCommand(CloseLevel);
        }

        public double ThumbSize
        {
            get { return _thumbSize; }
            set { Set(ref _thumbSize, value); }
        }

        public double ColorRule
        {
            get { return _colorRule; }
            set { Set(ref _colorRule, value); }
        }

        public GarroDexModel DeviceType
        {
            get { return _deviceType; }
            private set
            {
                // Set returns false when the value is unchanged, which skips raising the two
                // dependent model flags again.
                if (!Set(ref _deviceType, value))
                    return;
                NotifyOfPropertyChange(() => IsEdgeArm);
                NotifyOfPropertyChange(() => IsWallEArm);
            }
        }

        public bool IsEdgeArm => DeviceType == GarroDexModel.GarroDexEdge;

        /// <summary>
        /// True for any of the five WallE models, the same set the diagnostics screens use when
        /// deciding sensor counts and titles.
        /// </summary>
        public bool IsWallEArm =>
            DeviceType == GarroDexModel.WallEHorizontal ||
            DeviceType == GarroDexModel.WallEHorizontalNoCounterWeight ||
            DeviceType == GarroDexModel.WallEVertical ||
            DeviceType == GarroDexModel.WallEVerticalNoCounterWeight ||
            DeviceType == GarroDexModel.WallEVerticalHorizontal;

        public RelayCommand GoBackCommand { get; set; }

        /// <summary>
        /// Returns true only when the device validates and the level manager reports a successful
        /// start; every other outcome shows a prompt and returns false.
        /// </summary>
        public override async Task<bool> StartReadingData(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information("Load DiagnosticLevel");

                // When tryToConnectToDevice is set the device is selected first; the validation
                // call below runs in either case and throws if the device is not ready.
                if (tryToConnectToDevice)
                {
                    await _deviceManager.SelectDevice(deviceSerialNumber);
                }

                _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
                DeviceSerialNumber = deviceSerialNumber;

                bool loadSuccess = await _levelManager.Start(deviceSerialNumber);

                    if (!loadSuccess)
                    {
                        _logger.Error("Level data is unavailable.");
                        _promptManager.ShowPrompt(
                            new Prompt(Resources.DiagnosticLevelErrorStarting, PromptCategory.Error));
                        // Returning inside try still runs the finally block, so the busy indicator
                        // is hidden, but the LevelUpdate subscription after it is skipped.
                        return false;

                    }

                DeviceType = _deviceManager.DeviceType;

                // Set only after a successful start; OnDeactivate checks it to decide whether the
                // level manager needs stopping.
                IsControlEnable = true;
            }
            catch (Exception exception)
            {
                // Any exception from selecting, validating or starting is shown with its own
                // message, and no handler is attached.
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                return false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            // Placed after the try block, so it is reached only when neither failure path
            // returned.
            _levelManager.LevelUpdate += LevelManagerOnLevelUpdate;

            return true;
        }

        public void CloseLevel()
        { 
            Close();
        }

        /// <summary>
        /// Puts the point at the origin on a symmetric range of -10 to 10 on both axes, with 0.1
        /// unit steps and a threshold of 2.0.
        /// </summary>
        protected override void InitializeGraphSettings()
        {
            LastPointX = 0.0;
            LastPointY = 0.0;
            UnitX = 0.1;
            UnitY = 0.1;
            BoundXMax = 10.0;
            BoundXMin = -10.0;
            BoundYMax = 10.0;
            BoundYMin = -10.0;
            Threshold = 2.0;
            ThumbSize = 3;
        }

        /// <summary>
        /// Copies the two angles into the plotted point and the color error into ColorRule for the
        /// view.
        /// </summary>
        private void LevelManagerOnLevelUpdate(object sender, LevelUpdateEventArgs e)
        {
            LastPointX = e.AngleX;
            LastPointY = e.AngleY;            
            ColorRule = e.ColorError;
        }

        /// <summary>
        /// The handler is detached before the awaited stop, so no updates are processed while
        /// stopping. Because this is async void, base.OnDeactivate runs only after the stop
        /// completes.
        /// </summary>
        protected override async void OnDeactivate(bool close)
        {
            if (close)
            {
                _levelManager.LevelUpdate -= LevelManagerOnLevelUpdate; 
                if (IsControlEnable)
                {
                    await _levelManager.StopWithNoReturnAndValidations(DeviceSerialNumber);
                }
            }
            base.OnDeactivate(close);
        }

        /// <summary>
        /// The null check and nulling mean a second Dispose call does not dispose the level manager
        /// again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            GoBackCommand = null;
            if (_levelManager != null)
            {
                _levelManager.Dispose();
                _levelManager = null;
            }
        }

        public string HelpTopic => "Diagnostics";
    }
}
