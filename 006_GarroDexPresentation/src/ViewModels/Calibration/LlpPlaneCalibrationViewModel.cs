/*
 * Drives a four-step laser line probe plane compensation wizard. Step 0 is an overview. Step 1 has
 * a hard probe measure a plane through the child HardProbePlaneCalibrationViewModel. Step 2 is the
 * LLP calibration run by ILlpPlaneCompensationManager, and step 3 shows the result.
 * CalibrateLlpAsync runs from a command or a CalibrationEndedMessage and hands the child's last
 * measured plane to the manager's Start. While steps 2 and 3 are active, the manager's update
 * events become a guidance dot, a twist value and a set of range-region shapes for the view. The
 * completed and result events advance the step and report the outcome.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using AutoMapper;
using Caliburn.Micro;
using Velnonor.Ux.ViewModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Views.Calibration;
using Serilog;
using LaserLineProbePlaneCompensationUpdateEventArgs = GarroDex.Interfaces.LaserLineProbePlaneCompensationUpdateEventArgs;
using GarroDex.Presentation.Attributes;
using Math = System.Math;
using GarroDex.Presentation.Behaviors;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.ViewModels.Calibration
{
    [View(typeof(LlpCalibrationHeaderView), Context = "Header")]
    [SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
    public class LlpPlaneCalibrationViewModel
        : CalibrationBaseViewModel
            , IHandleWithTask<CalibrationEndedMessage>
            , IHandleWithTask<CancelCalibrationRequestedMessage>
            , IHandle<CalibrationReturnToOverviewMessage>
            , IHelpContext
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        /// <summary>
        /// Set only from the manager's result event and cleared to null by
        /// RestartCalibrationConfigurations.
        /// </summary>
        private IProbeCompensation _compensationResult;
        /// <summary>
        /// Not readonly because Dispose disposes this manager and sets the field to null, so it is
        /// only usable before disposal.
        /// </summary>
        private ILlpPlaneCompensationManager _llpPlaneCompensationManager;

        /// <summary>
        /// Backing field for HasGuidance, seeded from the persisted GuidedPlaneCompensation setting
        /// and passed to the manager's Start.
        /// </summary>
        private bool _hasGuidance;

        /// <summary>
        /// Holds LlpRangeRegionViewModel shapes followed by one LlpRangeIndicatorViewModel; it is
        /// built by the first update event with a non-zero RangeRegionCount after ResetGuidance
        /// empties it.
        /// </summary>
        private readonly ObservableCollection<LlpRangeItemViewModel> _rangeItems;

        /// <summary>
        /// Normalized twist for the view: 0 to 1 up to the ideal twist angle and above 1 beyond it,
        /// as computed in the update handler.
        /// </summary>
        private double _probeTwist;

        /// <summary>
        /// We will use this variable to delay UI updates for CurrentSet, PointCount and LineCount
        /// to prevent flickering when phase/set changed.
        /// </summary>
        private int _delayUpdateCurrentSetCount;
        /// <summary>
        /// "LightGreen" while the orientation angle is within tolerance, "LightCoral" outside it.
        /// </summary>
        private string _inOutSpecColor;
        /// <summary>
        /// Guidance dot position around the center (90, 90) used by the update handler; the
        /// constructor's 120 is replaced by 90 once ResetGuidance runs.
        /// </summary>
        private double _pointX;
        private double _pointY;

        /// <summary>
        /// Shown set, point and line counts; only the update handler advances them, after the delay
        /// kept in _delayUpdateCurrentSetCount.
        /// </summary>
        private int _currentSet;
        private int _numberOfLinesMeasured;
        private int _numberOfPointsMeasured;
        /// <summary>
        /// ToleranceCenter and ToleranceWidth describe the in-tolerance band: width 6 ×
        /// AngleTolerance and center 90 minus half of that width.
        /// </summary>
        private double _toleranceCenter;
        private double _toleranceWidth;
        /// <summary>
        /// Lower bound of the out-of-tolerance radius mapping for the current set; null means the
        /// bound is not fixed yet. It is reset on a set change, when the angle returns within
        /// tolerance, and in ResetGuidance.
        /// </summary>
        private double? _outOfTolOrientationAdjustedMin;
        public LlpPlaneCalibrationViewModel(IPromptManager promptManager
            , IBusyIndicatorService busyIndicatorService
            , IDeviceManager deviceManager
            , IProbesManager probesManager
            , IEventAggregator eventAggregator
            , ILlpPlaneCompensationManager llpPlaneCompensationManager
            , HardProbePlaneCalibrationViewModel planeCalibrationViewModel ) : base(promptManager, busyIndicatorService, deviceManager, probesManager)
        {
            _llpPlaneCompensationManager = llpPlaneCompensationManager;
            _eventAggregator = eventAggregator;
            // The logger carries the runtime type as its source context.
            _logger = Log.ForContext(GetType());
            PlaneCalibrationViewModel = planeCalibrationViewModel;

            Title = Resources.LlpPlaneCalibrationTitle;

            // Ids 0 to 3 are the CurrentStep values tested by IsOnMeasureStep (1),
            // IsOnCalibrationStep (2) and StepChanged (2 and 3).
            CalibrationSteps = new ObservableCollection<ProcessPhaseItemViewModel>
            {
                new ProcessPhaseItemViewModel { Id = 0, IsSelected = true, Description = Resources.CalibrationOverviewPhase },
                new ProcessPhaseItemViewModel { Id = 1, Description = Resources.CalibrationMeasurePlaneWithHardProbePhase },
                new ProcessPhaseItemViewModel { Id = 2, Description = Resources.CalibrationPhase },
                new ProcessPhaseItemViewModel { Id = 3, Description = Resources.CalibrationResultPhase },
            };

            // These lambdas are async void, so RelayCommand cannot await the methods; error
            // handling lives inside each called method.
            MeasurePlaneCommand = new RelayCommand(async () => { await MeasurePlaneAsync(); });
            CalibrateLlpCommand = new RelayCommand(async () => { await CalibrateLlpAsync(); });
            RestartCalibrateLlpCommand = new RelayCommand(async () => { await RestartCalibrateLlpAsync(); });
            ReturnToOverviewCommand = new RelayCommand(async () => { await ReturnToOverviewAsync(); });
            SaveAndExitCommand = new RelayCommand(async () => { await SaveAndExitAsync(); });
            CancelCommand = new RelayCommand(async () => { await CancelAsync(); });

            _rangeItems = new ObservableCollection<LlpRangeItemViewModel>();

            // The guidance choice persists between sessions through Settings.Default, and the
            // HasGuidance setter writes it back.
            _hasGuidance = Settings.Default.GuidedPlaneCompensation;

            _inOutSpecColor = "LightGreen";
            _pointX = 120;
            _pointY = 120;
            _toleranceCenter = 90.0;
            _toleranceWidth = 0.0;
        }

        /// <summary>
        /// Child view model for step 1. It is activated when measurement starts and deactivated
        /// when LLP calibration starts or a return-to-overview message arrives. Its
        /// LastPlaneMeasured feeds the manager's Start.
        /// </summary>
        public HardProbePlaneCalibrationViewModel PlaneCalibrationViewModel { get; private set; }

        public bool IsOnMeasureStep
        {
            get => CurrentStep == 1;
        }

        public bool IsOnCalibrationStep
        {
            get => CurrentStep == 2;
        }

        /// <summary>
        /// Raises change notification on every assignment, even for the same value.
        /// </summary>
        public IProbeCompensation CompensationResult
        {
            get => _compensationResult;
            set
            {
                _compensationResult = value;
                NotifyOfPropertyChange(nameof(CompensationResult));
            }
        }

        public RelayCommand MeasurePlaneCommand { get; set; }
        public RelayCommand CalibrateLlpCommand { get; set; }
        public RelayCommand RestartCalibrateLlpCommand { get; set; }
        public RelayCommand ReturnToOverviewCommand { get; set; }
        public RelayCommand SaveAndExitCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        /// <summary>
        /// Complement of ShowV7Animation, so it is true while ProbeModel is null. Neither property
        /// has a setter, so LoadData raises their change notifications after assigning ProbeModel.
        /// </summary>
        public bool ShowV6Animation => !ShowV7Animation;
        public bool ShowV7Animation => ProbeModel != null && 
            ( ProbeModel.Type == ProbeType.LaserLineV7R 
            || ProbeModel.Type == ProbeType.LaserLineV7P 
            || ProbeModel.Type == ProbeType.LaserLineV7S
            || ProbeModel.Type == ProbeType.LaserLineV7E);
        public int EndSet => 5;

        /// <summary>
        /// These handlers receive messages only while subscribed, between OnActivate and
        /// OnDeactivate.
        /// </summary>
        public async Task Handle(CancelCalibrationRequestedMessage message)
        {
            await CancelAsync();
        }
        public async Task Handle(CalibrationEndedMessage message)
        {
            // Starts the LLP calibration with the plane the child view model last measured.
            await CalibrateLlpAsync();
        }
        public void Handle(CalibrationReturnToOverviewMessage message)
        {
            // Deactivates the child without closing it, then returns to step 0.
            PlaneCalibrationViewModel.TryDeactivate(false);
            MoveToStep(0);
        }

        public bool HasGuidance
        {
            get => _hasGuidance;
            set
            {
                // Only a real change is persisted, so rebinding the same value does not save the
                // settings again.
                if (_hasGuidance == value)
                {
                    return;
                }
                _hasGuidance = value;
                Settings.Default.GuidedPlaneCompensation = _hasGuidance;
                Settings.Default.Save();
                NotifyOfPropertyChange(nameof(HasGuidance));
            }
        }

        public string HelpTopic => "PlaneCompensation";

        public ObservableCollection<LlpRangeItemViewModel> CalibrationRangeItems => _rangeItems;

        /// <summary>
        /// 302 and 402 stay in place until the first range update replaces them with half of
        /// RangeBoundingHeight and the full RangeBoundingHeight.
        /// </summary>
        private double _calibrationSectionsWidth = 302;
        public double CalibrationSectionsWidth
        {
            get => _calibrationSectionsWidth;
            private set
            {
                // With double.Epsilon as the threshold, only an exactly equal value counts as
                // unchanged.
                if (Math.Abs(_calibrationSectionsWidth - value) < double.Epsilon)
                {
                    return;
                }
                _calibrationSectionsWidth = value;
                NotifyOfPropertyChange(nameof(CalibrationSectionsWidth));
            }
        }
        private double _calibrationSectionsHeight = 402;
        public double CalibrationSectionsHeight
        {
            get => _calibrationSectionsHeight;
            private set
            {
                if (Math.Abs(_calibrationSectionsHeight - value) < double.Epsilon)
                {
                    return;
                }
                _calibrationSectionsHeight = value;
                NotifyOfPropertyChange(nameof(CalibrationSectionsHeight));
            }
        }

        /// <summary>
        /// The device is selected when requested, then validated, before the accuracy spec and the
        /// active LLP are read. The child loads only once an active LLP exists.
        /// </summary>
        public override async Task LoadData(string deviceSerialNumber, bool tryToConnectToDevice=false)
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information("Load LlpPlaneCalibration");
                if(tryToConnectToDevice)
                {
                    await DeviceManager.SelectDevice(deviceSerialNumber);
                }
                DeviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
                // The accuracy spec is read before DeviceSerialNumber is assigned; the later calls
                // use the stored property.
                AccuracySpec = await DeviceManager.GetProbeAccuracy(deviceSerialNumber, true);
                DeviceSerialNumber = deviceSerialNumber;

                ProbeModel = await ProbesManager.GetActiveLlp();

                NotifyOfPropertyChange(() => ShowV6Animation);
                NotifyOfPropertyChange(() => ShowV7Animation);

                // With no active LLP the method prompts and returns without setting
                // CanStartCompensation; the finally block still hides the busy indicator.
                if (!ProbeModel.IsProbeActive)
                {
                    _logger.Error("No LLP is active.");
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_Compensation_ErrorNoLlpActive, PromptCategory.Error));
                    return;
                }

                await PlaneCalibrationViewModel.LoadData(DeviceSerialNumber);

                // Clears any previous result and guidance state before the wizard becomes
                // startable.
                RestartCalibrationConfigurations();

                CanStartCompensation = true;
            }
            catch (Exception exception)
            {
                // Any failure, including one from the device calls, ends as an error prompt with
                // the exception's message, and CanStartCompensation keeps its previous value.
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// This async void override invokes callBackHandler only after the cancel attempt finishes.
        /// On the start step the base decides. Step 1 cancels the running plane measurement, and
        /// any other step cancels the manager's compensation.
        /// </summary>
        public override async void CanClose(Action<bool> callBackHandler)
        {
            if (IsOnStartStep)
            {
                base.CanClose(callBackHandler);
                return;
            }

            // Starts as true so a clean cancel closes without asking.
            var wasCancelCompensationSuccessful = true;

            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                if (IsOnMeasureStep)
                {
                    await PlaneCalibrationViewModel.CancelMeasurement();
                }
                else
                {
                    await _llpPlaneCompensationManager.Cancel(DeviceSerialNumber);
                }
            }
            catch
            {
                // Any exception from the cancel call is swallowed here and turned into a question
                // to the user.
                wasCancelCompensationSuccessful = false;
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }

            var result = PromptResult.Yes;

            if (!wasCancelCompensationSuccessful)
            {
                _logger.Error("An error occurred while canceling compensation.");

                // Closing still proceeds if the user answers Yes to this error prompt; any other
                // answer keeps the view open.
                result = await PromptManager.ShowPromptAsync(
                    new Prompt(Resources.MessageBox_Compensation_ErrorOnCancel, PromptCategory.Error,
                        PromptInputType.YesNo));
            }

            if (result == PromptResult.Yes)
            {
                callBackHandler(true);
                return;
            }

            callBackHandler(false);
        }

        /// <summary>
        /// Guidance is reset so the range shapes rebuild from the next update. Arm buttons and
        /// arm-as-mouse are turned off, and the event handlers are attached before Start so that
        /// events raised once Start begins are not missed.
        /// </summary>
        public async Task CalibrateLlpAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                ResetGuidance();
                ArmButtonsBehavior.Disable();
                await DisableArmAsMouseAsync();
                AttachHandlersForLlpCompensationEvents();
                // Start receives the plane measured in step 1 and the guidance flag.
                await _llpPlaneCompensationManager.Start(DeviceSerialNumber, PlaneCalibrationViewModel.LastPlaneMeasured, HasGuidance);
                PlaneCalibrationViewModel.TryDeactivate(false);
                MoveToStep(2);
                // Only for LaserLineV7R: a connected probe in the front seat triggers a warning to
                // remove it, and calibration continues regardless.
                if(ProbeModel.Type == ProbeType.LaserLineV7R)
                {
                    var currentProbe = await ProbesManager.GetActiveProbe();
                    if(currentProbe.IsConnected && currentProbe.Seat == ProbeSeat.Front)
                    {
                        // R7P imager probe installed in front seat, at start of LLP Plane Calibration
                        PromptManager.ShowPrompt(new Prompt(Resources.LlpPlaneCompensationRemoveProbeWarningMessage, PromptCategory.Warning));
                    }
                }
            }
            catch (Exception exception)
            {
                // Detaching on failure keeps a later retry from attaching the handlers a second
                // time, which would make each event run them twice.
                RemoveHandlersForLlpCompensationEvents();
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Clearing _rangeItems lets the next update event rebuild the range shapes. The other
        /// values return the dot to the center, the color to green and the counters to set 1 with
        /// nothing measured.
        /// </summary>
        private void ResetGuidance()
        {
            _rangeItems.Clear();

            InOutSpecColor = "LightGreen";
            PointX = 90.0;
            PointY = 90.0;
            ToleranceCenter = 90.0;
            ToleranceWidth = 0.0;
            ProbeTwist = 0.0;

            CurrentSet = 1;
            NumberOfPointsMeasured = 0;
            NumberOfLinesMeasured = 0;
            _outOfTolOrientationAdjustedMin = null;
        }

        /// <summary>
        /// Unlike CalibrateLlpAsync, this neither attaches handlers nor calls Start; it asks the
        /// manager to Reset and relies on the handlers already attached. Going from step 3 back to
        /// step 2 keeps them, because StepChanged removes them only when leaving both steps 2 and
        /// 3.
        /// </summary>
        public async Task RestartCalibrateLlpAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                ResetGuidance();
                ArmButtonsBehavior.Disable();
                await DisableArmAsMouseAsync();
                await _llpPlaneCompensationManager.Reset(DeviceSerialNumber);
                MoveToStep(2);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Close runs only after a successful Save: the catch returns early, and CompensationSaved
        /// is set only once Save has completed.
        /// </summary>
        public async Task SaveAndExitAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                await _llpPlaneCompensationManager.Save(DeviceSerialNumber);
                CompensationSaved = true;
                MoveToStep(0);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                return;
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }

            Close();
        }

        /// <summary>
        /// The child is activated and the step changes to 1 only when StartMeasurePlane returns
        /// true.
        /// </summary>
        public async Task MeasurePlaneAsync()
        {
            if (await PlaneCalibrationViewModel.StartMeasurePlane())
            {
                PlaneCalibrationViewModel.TryActivate();
                MoveToStep(1);
            }
        }

        /// <summary>
        /// Arm-as-mouse and the arm buttons are restored before cancelling, so they are back even
        /// if Cancel throws; in that case the step stays unchanged and an error prompt appears.
        /// </summary>
        public async Task ReturnToOverviewAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await RestoreArmAsMouseAsync();
                ArmButtonsBehavior.Enable();
                await _llpPlaneCompensationManager.Cancel(DeviceSerialNumber);
                MoveToStep(0);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Restores arm-as-mouse before closing; it does not call the manager's Cancel itself.
        /// </summary>
        public async Task CancelAsync()
        {
            await RestoreArmAsMouseAsync();
            Close();
        }

        /// <summary>
        /// Extends the base reset by clearing the result and the guidance state.
        /// </summary>
        protected override void RestartCalibrationConfigurations()
        {
            base.RestartCalibrationConfigurations();
            CompensationResult = null;
            IsCompensationResultCalculated = false;
            ResetGuidance();
        }

        /// <summary>
        /// Attach and remove must stay paired: adding a handler twice subscribes it twice, while
        /// removing a handler that is not attached does nothing.
        /// </summary>
        private void AttachHandlersForLlpCompensationEvents()
        {
            _llpPlaneCompensationManager.CompensationUpdate += OnPlaneLlpPlaneCalibrationStateUpdated;
            _llpPlaneCompensationManager.CompensationCompleted += OnPlaneLlpPlaneCalibrationCompleted;
            _llpPlaneCompensationManager.CompensationResults += OnPlaneLlpPlaneCalibrationResult;
        }

        private void RemoveHandlersForLlpCompensationEvents()
        {
            _llpPlaneCompensationManager.CompensationUpdate -= OnPlaneLlpPlaneCalibrationStateUpdated;
            _llpPlaneCompensationManager.CompensationCompleted -= OnPlaneLlpPlaneCalibrationCompleted;
            _llpPlaneCompensationManager.CompensationResults -= OnPlaneLlpPlaneCalibrationResult;
        }

        public int CurrentSet
        {
            get => _currentSet;
            set
            {
                if (_currentSet == value)
                {
                    return;
                }
                _currentSet = value;
                NotifyOfPropertyChange(nameof(CurrentSet));
            }
        }

        public int NumberOfLinesMeasured
        {
            get => _numberOfLinesMeasured;
            set
            {
                if (_numberOfLinesMeasured == value)
                {
                    return;
                }
                _numberOfLinesMeasured = value;
                NotifyOfPropertyChange(nameof(NumberOfLinesMeasured));
            }
        }

        public int NumberOfPointsMeasured
        {
            get => _numberOfPointsMeasured;
            set
            {
                if (_numberOfPointsMeasured == value)
                {
                    return;
                }
                _numberOfPointsMeasured = value;
                NotifyOfPropertyChange(nameof(NumberOfPointsMeasured));
            }
        }

        /// <summary>
        /// For each update event, the set change is tracked with a delay, and the dot and twist are
        /// placed when the event's set equals the shown set. The range shapes are either built once
        /// or updated.
        /// </summary>
        private void OnPlaneLlpPlaneCalibrationStateUpdated(object sender, LaserLineProbePlaneCompensationUpdateEventArgs e)
        {
            // 3 × AngleTolerance is the dot radius at the tolerance edge; for example, tolerance 2
            // gives a radius of 6.
            double upperHalfRange = e.AngleTolerance * 3;

            ErrorMessageId = e.ErrorMessage;

            // On a set change the bound is primed. An angle already out of tolerance starts it at
            // 3 × tol, and an angle in tolerance clears it so that the first excursion recomputes
            // it.
            if (e.CurrentSet != CurrentSet)
            {
                if (e.AngleFromZOrientation > e.AngleTolerance)
                {
                    _outOfTolOrientationAdjustedMin = upperHalfRange;
                }
                else
                {
                    _outOfTolOrientationAdjustedMin = null;
                }
            }

            // An event with a new set leaves the shown values alone up to five times, and the
            // sixth such event adopts its set, points and lines. Any event matching the shown set
            // also lands in the else branch and resets the counter, so a change needs six
            // differing events with no matching one in between.
            if ( e.CurrentSet != CurrentSet && _delayUpdateCurrentSetCount < 5)
            {
                _delayUpdateCurrentSetCount++;
            }
            else
            {
                CurrentSet = e.CurrentSet;
                NumberOfPointsMeasured = e.PointCount;
                NumberOfLinesMeasured = e.LineCount;
                _delayUpdateCurrentSetCount = 0;
            }

            // Skipped while a set change is being delayed, so the dot and twist hold still
            // meanwhile.
            if (e.CurrentSet == CurrentSet)
            {
                // The direction angle sets where the dot sits around (90, 90), and the radius
                // encodes how far the probe is tilted from Z.
                double adjustedX = AngleFromPoint(e.ProbeDirectionX, e.ProbeDirectionY);
                double rad = (Math.PI / 180.0) * adjustedX;

                if ( e.AngleFromZOrientation > e.AngleTolerance )
                {
                    // Outside tolerance the radius runs from the bound (3 × tol unless already
                    // set) at MinOrientationAngle up to 90 at MaxOrientationAngle.
                    double adjustedY = ConvertToNewRange(e.AngleFromZOrientation, e.MinOrientationAngle, e.MaxOrientationAngle, _outOfTolOrientationAdjustedMin ?? upperHalfRange, 90.0);

                    if ( !_outOfTolOrientationAdjustedMin.HasValue )
                    {
                        // The first time out of tolerance in a set, the lower bound is lowered in
                        // steps of 1 until the mapped radius is within 0.5 of 3*tol. This keeps a
                        // continuous path from the green band. The loop ends because lowering the
                        // bound lowers adjustedY when the value is below MaxOrientationAngle; at
                        // or beyond it the bound is kept.
                        _outOfTolOrientationAdjustedMin = upperHalfRange;

                        // Ensure adjusted minimum does not collide with tolerance max
                        while (adjustedY - upperHalfRange > 0.5 && e.AngleFromZOrientation < e.MaxOrientationAngle)
                        {
                            // Example with tol 2, Min 0, Max 40 and angle 3: bound 6 gives a
                            // radius of 12.3, and lowering the bound one step at a time reaches
                            // −1, where the radius is about 5.83, within 0.5 of 6.
                            _outOfTolOrientationAdjustedMin -= 1;
                            adjustedY = ConvertToNewRange(e.AngleFromZOrientation, e.MinOrientationAngle, e.MaxOrientationAngle, _outOfTolOrientationAdjustedMin.Value, 90.0);
                        }
                    }

                    // The cosine and sine of the direction angle place the dot on a circle of that
                    // radius around (90, 90).
                    PointX = 90.00 + adjustedY * Math.Cos(rad);
                    PointY = 90.00 + adjustedY * Math.Sin(rad);
                    InOutSpecColor = "LightCoral";
                }
                else
                {
                    _outOfTolOrientationAdjustedMin = null;

                    // Within tolerance the radius maps MinOrientationAngle..AngleTolerance onto
                    // 0..3 × tol; for example, tol 2, min 0 and angle 1 give a radius of 3.
                    double adjustedY = ConvertToNewRange(e.AngleFromZOrientation, e.MinOrientationAngle, e.AngleTolerance, 0, upperHalfRange);

                    PointX = 90.00 + adjustedY * Math.Cos(rad);
                    PointY = 90.00 + adjustedY * Math.Sin(rad);
                    InOutSpecColor = "LightGreen";
                }

                // Example with ideal 2 and max 10: twist 1 gives 0.5 and twist 5 gives 1.5.
                if ( e.ProbeTwist > e.IdealTwistAngle )
                {
                    ProbeTwist = 1.0 + e.ProbeTwist / e.MaxTwistAngle;
                }
                else
                {
                    ProbeTwist = e.ProbeTwist / e.IdealTwistAngle;
                }
            }

            // Shapes are built once per reset, from the first event that reports regions, and
            // later events only update them. A zero RangeRegionCount never reaches the divisions
            // below.
            if (!_rangeItems.Any() && e.RangeRegionCount > 0)
            {
                // For tol 2 this gives width 12 and center 84, matching the in-tolerance radius of
                // 6 around 90.
                ToleranceWidth = (e.AngleTolerance * 3) * 2;
                ToleranceCenter = 90 - (ToleranceWidth / 2.00);

                // Use width*.5 here since the range visual is only drawing the top half.
                double regionWidth = e.RangeBoundingHeight * 0.5;
                double regionHeight =  e.RangeBoundingHeight;
                double regionHeightIncrement = regionHeight / e.RangeRegionCount;
                CalibrationSectionsWidth = regionWidth;
                CalibrationSectionsHeight = regionHeight;

                double startY = 0;

                double crossSectionFactor = 0.3;

                // Each region widens its bottom edge by this fraction of regionWidth, from 0.3 of
                // the width at the top to the full width at the bottom. With 7 regions and
                // RangeBoundingHeight 420, the width is 210, each region is 60 high and the
                // increment is 0.1. Region 0 spans x 73.5–136.5 at y 0 and 63–147 at y 60.
                double crossSectionFactorIncrement = (1.0 - crossSectionFactor) / e.RangeRegionCount;

                crossSectionFactor += crossSectionFactorIncrement;

                var nextSectionOutOfRangeHThickness = regionWidth * crossSectionFactor;
                var prevSectionOutOfRangeHThickness = regionWidth * ( crossSectionFactor - crossSectionFactorIncrement );
                var prevSectionLeftmostXPosition = (regionWidth - prevSectionOutOfRangeHThickness) / 2;
                var prevSectionRightmostXPosition = prevSectionLeftmostXPosition + prevSectionOutOfRangeHThickness;

                for (int valueRegionIndex = 0; valueRegionIndex < e.RangeRegionCount; valueRegionIndex++)
                {
                    /*
                     * These regions define the shape that is drawn that defines the region in the graphic that would be drawn if the LLP was out of range in this direction.
                     * The center portion is flat to present the physical shape of the probe. The leftmost and rightmost sides are slanted and within 45-degrees of the direction the probe would be aimed into the out of range area.
                     * The shape itself is meant to show the user that when the probe is within the center-flat-topped portion of a section that they will stay within range if they continue to move in that direction.
                     * Once into one of the slanted regions moving into the pointed direction will cause the sensor to enter the out of range region diplayed in that region.
                    */

                    var nextSectionLeftmostXPosition = (regionWidth - nextSectionOutOfRangeHThickness) / 2;
                    var nextSectionRightmostXPosition = nextSectionLeftmostXPosition + nextSectionOutOfRangeHThickness;

                    // Points run top-left, top-right, bottom-right, bottom-left. Each trapezoid is
                    // centered on regionWidth / 2, and its top edge equals the previous region's
                    // bottom edge.
                    _rangeItems.Add(new LlpRangeRegionViewModel(valueRegionIndex,
                        new Point[]
                        {
                            new Point(prevSectionLeftmostXPosition, startY),
                            new Point(prevSectionRightmostXPosition, startY),
                            new Point(nextSectionRightmostXPosition, startY + regionHeightIncrement),
                            new Point(nextSectionLeftmostXPosition, startY + regionHeightIncrement),
                        }
                    ));

                    // Carries this bottom edge into the next region's top so the shapes join
                    // without gaps.
                    prevSectionLeftmostXPosition = nextSectionLeftmostXPosition;
                    prevSectionRightmostXPosition = nextSectionRightmostXPosition;

                    crossSectionFactor += crossSectionFactorIncrement; // advance long edge of shape region 
                    nextSectionOutOfRangeHThickness = regionWidth * crossSectionFactor;

                    startY += regionHeightIncrement;
                }

                // Create Range Indicator
                double indicatorHeight = regionHeightIncrement * 0.65;
                // The indicator is square, 0.65 of one region's height (39 for a region 60 high),
                // and is added after all region shapes.
                _rangeItems.Add(new LlpRangeIndicatorViewModel(indicatorHeight, indicatorHeight, new System.Windows.Size(CalibrationSectionsWidth, CalibrationSectionsHeight)));
            }
            else 
            {
                // Region coverage updates only while the event's set matches the shown set. The
                // indicator follows VerticalRange on every event and stays centered horizontally.
                foreach (var model in _rangeItems)
                {
                    if (e.CurrentSet == CurrentSet)
                    {
                        (model as LlpRangeRegionViewModel)?.Update(e.CoveredRangeRegions);
                    }

                    (model as LlpRangeIndicatorViewModel)?.UpdatePosition(e.VerticalRange, CalibrationSectionsWidth / 2.0);
                }
            }
        }

        /// <summary>
        /// Calculates Angle from a Point with the assumption the Angle origin (0º) is vertically Up.
        /// </summary>
        private static double AngleFromPoint(double x, double y)
        {
            // Both branches come to 180 minus atan2(−y, −x) in degrees, a value from 0 up to 360.
            // For example, (1, −1) gives 45, (−1, −1) gives 135, (−1, 1) gives 225 and (1, 1)
            // gives 315.
            double angle = Math.Atan2(-y, -x) * 180.0 / Math.PI;
            if (x > 0)
                angle = 180.0 - angle;
            else
                angle = 360.0 - (180.0 + angle);

            return angle;
        }

        private double ConvertToNewRange(double value, double oldMin, double oldMax, double newMin, double newMax)
        {
            // Old Range (zero-based)
            var oldRange = (oldMax - oldMin);

            // New Range (zero-based)
            var newRange = (newMax - newMin);

            // Linear map: 5 in 0..10 onto 0..6 gives 3. Values outside the old range map outside
            // the new one, and an oldMax equal to oldMin divides by zero, giving an infinite or
            // NaN result.
            var newValue = ((value - oldMin) * newRange / oldRange) + newMin;

            return(newValue);
        }

        /// <summary>
        /// ToleranceCenter and ToleranceWidth notify on every assignment, unlike the other display
        /// properties, which skip unchanged values.
        /// </summary>
        public double ToleranceCenter
        {
            get => _toleranceCenter;
            set
            {
                _toleranceCenter = value;
                NotifyOfPropertyChange(nameof(ToleranceCenter));
            }
        }
        public double ToleranceWidth
        {
            get => _toleranceWidth;
            set
            {
                _toleranceWidth = value;
                NotifyOfPropertyChange(nameof(ToleranceWidth));
            }
        }

        public double PointY
        {
            get => _pointY;
            set
            {
                if (Math.Abs(_pointY - value) < double.Epsilon)
                {
                    return;
                }
                _pointY = value;
                NotifyOfPropertyChange(nameof(PointY));
            }
        }

        public double PointX
        {
            get => _pointX;
            set
            {
                if (Math.Abs(_pointX - value) < double.Epsilon)
                {
                    return;
                }
                _pointX = value;
                NotifyOfPropertyChange(nameof(PointX));
            }
        }

        public string InOutSpecColor
        {
            get => _inOutSpecColor;
            set
            {
                if (string.Equals(_inOutSpecColor, value))
                {
                    return;
                }
                _inOutSpecColor = value;
                NotifyOfPropertyChange(nameof(InOutSpecColor));
            }
        }

        public double ProbeTwist
        {
            get => _probeTwist;
            set
            {
                if (Math.Abs(_probeTwist - value) < double.Epsilon)
                {
                    return;
                }
                _probeTwist = value;
                NotifyOfPropertyChange(nameof(ProbeTwist));
            }
        }

        /// <summary>
        /// This async void handler acts only when MoveToNextStep succeeds. It stamps the completion
        /// time, sets the status to Evaluating, and hands the arm back as a mouse with its buttons
        /// enabled.
        /// </summary>
        private async void OnPlaneLlpPlaneCalibrationCompleted(object sender, EventArgs eventArgs)
        {
            if (MoveToNextStep())
            {
                CompensationCompletedDateTime = DateTime.Now;
                CompensationStatus = CompensationStatus.Evaluating;
                // Restores what CalibrateLlpAsync and RestartCalibrateLlpAsync turned off before
                // the run.
                await RestoreArmAsMouseAsync();
                ArmButtonsBehavior.Enable();
            }
        }

        /// <summary>
        /// The status from the event picks the prompt, and any status other than Success, Failed or
        /// Invalid shows none. The result is marked calculated in every case.
        /// </summary>
        private void OnPlaneLlpPlaneCalibrationResult(object sender, CompensationResultEventArgs e)
        {
            CompensationResult = e.CompensationResult;
            CompensationStatus = e.CompensationStatus;

            switch (CompensationStatus)
            {
                case CompensationStatus.Success:
                    PromptManager.ShowPrompt(new Prompt(Resources.CalibrationCompletedMessage, PromptCategory.Success));
                    break;
                case CompensationStatus.Failed:
                    PromptManager.ShowPrompt(new Prompt(Resources.CalibrationCompletedButFailedMessage, PromptCategory.Information));
                    break;
                case CompensationStatus.Invalid:
                    PromptManager.ShowPrompt(new Prompt(Resources.CalibrationCompletedButInvalidMessage, PromptCategory.Error));
                    break;
            }

            IsCompensationResultCalculated = true;
        }

        /// <summary>
        /// The subscription lasts only while the view is active, so the message handlers stop on
        /// deactivation; the arm buttons follow the same span.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            _eventAggregator.Subscribe(this);
            ArmButtonsBehavior.Enable();
        }

        protected override void OnDeactivate(bool closed)
        {
            base.OnDeactivate(closed);

            _eventAggregator.Unsubscribe(this);
            ArmButtonsBehavior.Disable();
        }

        /// <summary>
        /// Leaving steps 2 and 3 for any other step detaches the manager's events, while moving
        /// between 2 and 3 keeps them. Entering step 2 clears the result and guidance state.
        /// </summary>
        protected override void StepChanged(int previousStep)
        {
            base.StepChanged(previousStep);

            NotifyOfPropertyChange(() => IsOnMeasureStep);
            NotifyOfPropertyChange(() => IsOnCalibrationStep);

            if (new[] {2, 3}.Contains(previousStep) &&
                !new[] {2, 3}.Contains(CurrentStep))
            {
                RemoveHandlersForLlpCompensationEvents();
            }

            if (CurrentStep == 2)
            {
                RestartCalibrationConfigurations();
            }
        }

        /// <summary>
        /// Handlers are removed before the manager is disposed and nulled, because
        /// RemoveHandlersForLlpCompensationEvents dereferences it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MeasurePlaneCommand = null;
                CalibrateLlpCommand = null;
                RestartCalibrateLlpCommand = null;
                ReturnToOverviewCommand = null;
                SaveAndExitCommand = null;
                CancelCommand = null;

                RemoveHandlersForLlpCompensationEvents();

                if (PlaneCalibrationViewModel != null)
                {
                    PlaneCalibrationViewModel.Dispose();
                    PlaneCalibrationViewModel = null;
                }

                if (_llpPlaneCompensationManager != null)
                {
                    _llpPlaneCompensationManager.Dispose();
                    _llpPlaneCompensationManager = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
