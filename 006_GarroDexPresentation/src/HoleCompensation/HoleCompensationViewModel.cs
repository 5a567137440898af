/*
 * Runs the hole compensation screen for a connected device. It takes the operator through an
 * overview step, a collection step and a results step, and turns live updates from the hole
 * compensation manager into bindable properties. LoadData sets up device, probe and option state
 * and subscribes to manager and device events. The Start, Restart, Save, Return and Cancel
 * commands call the manager and move between steps 0, 1 and 2, and StepChanged maps each step to a
 * CompensationState and resets per-run counters. Event handlers update section progress, encoder
 * angle limits, the elbow hint and a delayed error message, and Dispose detaches them and disposes
 * the manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Caliburn.Micro;
using Velnonor.Ux.ViewModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Behaviors;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.MathUtils;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.ViewModels.Calibration;
using GarroDex.Presentation.Views.Calibration;
using Serilog;
using EventArgs = System.EventArgs;
using IHoleCompensationManager = GarroDex.Presentation.Services.IHoleCompensationManager;

namespace GarroDex.Presentation.HoleCompensation
{
    /// <summary>
    /// Attaches CalibrationHeaderView as the view for the Header context of this view model.
    /// </summary>
    [View(typeof(CalibrationHeaderView), Context = "Header")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "This class contains all view model code related to the hole compensation.")]
    public class HoleCompensationViewModel : CalibrationBaseViewModel, IHelpContext
    {
        /// <summary>
        /// Number of equal slices drawn for the guided view. With 6, LoadSections gives 60-degree
        /// slices at rotations 0, 60, 120, 180, 240 and 300.
        /// </summary>
        private const int CompensationNumberOfSections = 6;

        #region State
        /// <summary>
        /// Selects what the view shows. StepChanged picks Overview, one of the three compensation
        /// states, or Results from the current step, and a probe adapter event switches to
        /// AdapterSetup in the middle of a run.
        /// </summary>
        public enum CompensationState
        {
            Overview,
            Compensation,
            GuidedCompensation, 
            SixAxisGuidedCompensation,
            AdapterSetup,
            Results
        }
        #endregion

        #region Fields
        private readonly ILogger _logger;
        /// <summary>
        /// Progress slices for the guided view. LoadSections fills them and
        /// OnHoleCompensationUpdated updates them by index.
        /// </summary>
        private readonly BindableCollection<HoleCompensationSectionViewModel> _calibrationSections;
        /// <summary>
        /// Angle regions for encoders five and six in the six-axis guided view. UpdateBuckets
        /// rebuilds them when the region count changes; otherwise they are updated in place.
        /// </summary>
        private readonly BindableCollection<RegionViewModel> _encoderFiveSections;
        private readonly BindableCollection<RegionViewModel> _encoderSixSections;

        private IProbeCompensation _compensationResult;
        private int _deviceNumberOfAxis;
        private bool _hasGuidance;
        /// <summary>
        /// Owned by this view model: Dispose calls its Dispose and then sets the field to null.
        /// </summary>
        private IHoleCompensationManager _holeCompensationManager;
        private bool _isOnSevenAxisRotationPhase;
        /// <summary>
        /// One-based index of the current collection set. RestartCalibrationConfigurations resets
        /// it to 1, and manager events set it after that.
        /// </summary>
        private int _nonGuidedSet;
        private int _numberOfNonGuidedSets;
        private int _numberOfPoints;
        private bool _hasAdapter;
        private bool _showAdapterOption;
        private CompensationState _state;
        private bool _showSixAxisGuidedAnimation;
        private bool _showSixAxisAnimation;
        private bool _showSevenAxisAnimation;
        private double _encoderSixAngle;
        private double _encoderFiveAngle;
        private bool _encoderFiveAngleOutOfBounds;
        private double _encoderThreeMinAngle;
        private double _encoderThreeMaxAngle;
        private double _encoderThreeAngle;
        private bool _showEncoderSix;
        private bool _encoderSixAngleOutOfBounds;
        private string _errorMessage;
        private bool _encoderThreeAngleOutOfBounds;
        private bool _showElbowPosition;
        private bool _elbowInPosition;
        /// <summary>
        /// One-shot timer that delays the ErrorMessage change notification for non-empty messages;
        /// see the ErrorMessage setter.
        /// </summary>
        private DispatcherTimer _errorMessagePropertyChangeTimer;
        private double _probeXyAngle = 190.0;
        private double _xyVectorLengthRatio = 1.0;
        #endregion

        #region Constructor
        /// <summary>
        /// Only wires up state and does no device work. LoadData must run before the commands are
        /// useful, because it sets DeviceSerialNumber and ProbeModel.
        /// </summary>
        public HoleCompensationViewModel(IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, 
            IDeviceManager deviceManager, IProbesManager probesManager, IHoleCompensationManager holeCompensationManager) 
            : base(promptManager, busyIndicatorService, deviceManager, probesManager)
        {
            _holeCompensationManager = holeCompensationManager;

            _logger = Log.ForContext<HoleCompensationViewModel>();
                
            _calibrationSections = new BindableCollection<HoleCompensationSectionViewModel>();
            _encoderFiveSections = new BindableCollection<RegionViewModel>();
            _encoderSixSections = new BindableCollection<RegionViewModel>();

            Title = Resources.HoleCalibrationTitle;

            // Step items shown in the header. Their Ids 0, 1 and 2 match the CurrentStep values
            // handled in StepChanged.
            CalibrationSteps = new ObservableCollection<ProcessPhaseItemViewModel>
            {
                new ProcessPhaseItemViewModel { Id = 0, IsSelected = true, Description = Resources.CalibrationOverviewPhase },
                new ProcessPhaseItemViewModel { Id = 1, Description = Resources.CalibrationPhase },
                new ProcessPhaseItemViewModel { Id = 2, Description = Resources.CalibrationResultPhase }
            };

            // Each command runs its async method. All of these methods except CancelAsync catch
            // their own exceptions and show them as prompts.
            StartCalibrationCommand = new RelayCommand(async () => await StartCalibrationAsync());
            RestartCalibrationCommand = new RelayCommand(async () => await RestartCalibrationAsync());
            ReturnToOverviewCommand = new RelayCommand(async () => await ReturnToOverviewAsync());
            SaveAndExitCommand = new RelayCommand(async () => await SaveAndExitAsync());
            CancelCommand = new RelayCommand(async () => await CancelAsync());

            // Both options start from saved user settings, and the HasGuidance and HasAdapter
            // setters write changes back.
            _hasGuidance = Settings.Default.GuidedHoleCompensation;
            _hasAdapter = Settings.Default.HoleCompensationWithAdapter;
            
            // The tick stops the timer before notifying, so each Start produces exactly one
            // ErrorMessage notification 500 ms later.
            _errorMessagePropertyChangeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            _errorMessagePropertyChangeTimer.Tick += (sender, args) =>
            {
                _errorMessagePropertyChangeTimer.Stop();
                NotifyOfPropertyChange(nameof(ErrorMessage));
            };
        }
        #endregion

        #region Properties

        public CompensationState State
        {
            get => _state;
            set => Set(ref _state, value);
        }

        public bool HasGuidance
        {
            get => _hasGuidance;
            set
            {
                // Set returns false when the value is unchanged, so the animation flags and the
                // saved setting change only on a real change.
                if (!Set(ref _hasGuidance, value))
                {
                    return;
                }

                // Guidance decides which overview animation is shown, including the six-axis
                // guided one that StepChanged and HelpTopic test later.
                UpdateOverviewAnimationsVisibility();
                Settings.Default.GuidedHoleCompensation = _hasGuidance;
                Settings.Default.Save();
            }
        }

        public bool HasAdapter
        {
            get => _hasAdapter;
            set
            {
                if (!Set(ref _hasAdapter, value))
                {
                    return;
                }

                Settings.Default.HoleCompensationWithAdapter = _hasAdapter;
                Settings.Default.Save();
            }
        }

        public bool ShowSixAxisGuidedAnimation
        {
            get => _showSixAxisGuidedAnimation;
            private set => Set(ref _showSixAxisGuidedAnimation, value);
        }
        
        public bool ShowSixAxisAnimation
        {
            get => _showSixAxisAnimation;
            private set => Set(ref _showSixAxisAnimation, value);
        }
        
        public bool ShowSevenAxisAnimation
        {
            get => _showSevenAxisAnimation;
            private set => Set(ref _showSevenAxisAnimation, value);
        }

        public bool ShowAdapterOption
        {
            get => _showAdapterOption;
            private set => Set(ref _showAdapterOption, value);
        }
        #endregion

        #region Public properties

        public int DeviceNumberOfAxis
        {
            get => _deviceNumberOfAxis;
            set => Set(ref _deviceNumberOfAxis, value);

        }

        public double ProbeXyAngle
        {
            get => _probeXyAngle;
            set
            {
                // A difference smaller than double.Epsilon can only be zero, so this skips only
                // values that are exactly equal.
                if (Math.Abs(_probeXyAngle - value) < double.Epsilon)
                {
                    return;
                }

                this.Set(ref _probeXyAngle, value);
            }
        }

        public double XyVectorLengthRatio
        {
            get => _xyVectorLengthRatio;
            set
            {
                // Same exact-equality skip as ProbeXyAngle.
                if (Math.Abs(_xyVectorLengthRatio - value) < double.Epsilon) 
                {
                    return;
                }

                this.Set(ref _xyVectorLengthRatio, value);
            }
        }

        public int NumberOfPoints
        {
            get => _numberOfPoints;
            set => Set(ref _numberOfPoints, value);
        }

        public int NonGuidedSet
        {
            get => _nonGuidedSet;
            private set => Set(ref _nonGuidedSet, value);
        }

        public int NumberOfNonGuidedSets
        {
            get => _numberOfNonGuidedSets;
            private set => Set(ref _numberOfNonGuidedSets, value);
        }

        public bool IsOnSevenAxisRotationPhase
        {
            get => _isOnSevenAxisRotationPhase;
            private set => Set(ref _isOnSevenAxisRotationPhase, value);
        }
        
        public bool ShowEncoderSix
        {
            get => _showEncoderSix;
            private set => Set(ref _showEncoderSix, value);
        }

        public bool ShowElbowPosition
        {
            get => _showElbowPosition;
            private set => Set(ref _showElbowPosition, value);
        }

        public bool ElbowInPosition
        {
            get => _elbowInPosition;
            private set => Set(ref _elbowInPosition, value);
        }

        /// <summary>
        /// Each read wraps the backing collection in a new read-only view. That view still reflects
        /// later changes to _calibrationSections.
        /// </summary>
        public ReadOnlyObservableCollection<HoleCompensationSectionViewModel> CalibrationSections => new ReadOnlyObservableCollection<HoleCompensationSectionViewModel>(_calibrationSections);

        public IProbeCompensation CompensationResult
        {
            get => _compensationResult;
            set => Set(ref _compensationResult, value);
        }
        /// <summary>
        /// Reads ProbeModel, so it is only meaningful after LoadData has loaded the active probe.
        /// </summary>
        public bool IsTopSeatProbe => ProbeModel.Seat == ProbeSeat.Top;
        #endregion

        #region RelayCommands
        public RelayCommand StartCalibrationCommand { get; set; }
        public RelayCommand RestartCalibrationCommand { get; set; }
        public RelayCommand ReturnToOverviewCommand { get; set; }
        public RelayCommand SaveAndExitCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        #endregion

        public string HelpTopic
        {
            get
            {
                // The six-axis guided topic is checked first because it also requires guidance.
                // For example, guidance on a device that does not qualify falls through to
                // HoleCompensationWithGuidance, and guidance off always gives HoleCompensation.
                if (HasGuidance && ShowSixAxisGuidedAnimation)
                {
                    return "HoleCompensationWithGuidanceQuantumSeries6Axis";
                }

                if (HasGuidance)
                {
                    return "HoleCompensationWithGuidance";
                }

                return "HoleCompensation";
            }
        }

        public double EncoderThreeMinAngle
        {
            get => _encoderThreeMinAngle;
            set => Set(ref _encoderThreeMinAngle, value);
        }

        public double EncoderThreeMaxAngle
        {
            get => _encoderThreeMaxAngle;
            set => Set(ref _encoderThreeMaxAngle, value);
        }

        public double EncoderThreeAngle
        {
            get => _encoderThreeAngle;
            set => Set(ref _encoderThreeAngle, value);
        }
        
        public bool EncoderThreeAngleOutOfBounds
        {
            get => _encoderThreeAngleOutOfBounds;
            private set => Set(ref _encoderThreeAngleOutOfBounds, value);
        }

        public double EncoderFiveAngle
        {
            get => _encoderFiveAngle;
            set => Set(ref _encoderFiveAngle, value);
        }
        public bool EncoderFiveAngleOutOfBounds
        {
            get => _encoderFiveAngleOutOfBounds;
            private set => Set(ref _encoderFiveAngleOutOfBounds, value);
        }

        public bool EncoderSixAngleOutOfBounds
        {
            get => _encoderSixAngleOutOfBounds;
            private set => Set(ref _encoderSixAngleOutOfBounds, value);
        }
        
        public ReadOnlyObservableCollection<RegionViewModel> EncoderFiveSections =>
            new ReadOnlyObservableCollection<RegionViewModel>(_encoderFiveSections);

        public double EncoderSixAngle
        {
            get => _encoderSixAngle;
            set => Set(ref _encoderSixAngle, value);
        }

        public ReadOnlyObservableCollection<RegionViewModel> EncoderSixSections =>
            new ReadOnlyObservableCollection<RegionViewModel>(_encoderSixSections);

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (value == _errorMessage)
                {
                    return;
                }

                // A non-empty message is published 500 ms after the last change, while a cleared
                // message is published at once and cancels any pending publish. For example, a
                // warning set and then cleared within 200 ms never reaches the view, and rapid
                // successive warnings restart the timer so only the last one appears.
                _errorMessagePropertyChangeTimer.Stop();
                _errorMessage = value;

                if (string.IsNullOrWhiteSpace(_errorMessage))
                {
                    NotifyOfPropertyChange(nameof(ErrorMessage));
                }
                else
                {
                    _errorMessagePropertyChangeTimer.Start();
                }
            }
        }

        /// <summary>
        /// Prepares the screen for one device, and the order of steps matters.
        /// UpdateOverviewAnimationsVisibility and RestartCalibrationConfigurations read
        /// DeviceNumberOfAxis, and the adapter and hard-probe checks read ProbeModel. Any exception
        /// becomes an error prompt, and the busy indicator is hidden in every case.
        /// </summary>
        public override async Task LoadData(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {
            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Load HoleCalibration");

                // Reconnect to the selected device (It also resets counter)
                if (tryToConnectToDevice)
                {
                    await DeviceManager.SelectDevice(deviceSerialNumber);
                }
                
                // Ensure the requested device is still loaded and connected
                DeviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
                
                AccuracySpec = await DeviceManager.GetProbeAccuracy(deviceSerialNumber, false);
                DeviceSerialNumber = deviceSerialNumber;
                // Must be set before the two calls below, which derive the animation flags and the
                // number of collection sets from it (4 sets for 7 axes, 3 otherwise).
                DeviceNumberOfAxis = DeviceManager.DeviceNumberOfEncoders;
                UpdateOverviewAnimationsVisibility();
                
                RestartCalibrationConfigurations();
                
                ProbeModel = await ProbesManager.GetActiveProbe();
                
                // && binds tighter than ||, so this reads as (AEdge device with a ball probe) or
                // any customizable probe. For example, a customizable probe shows the option on
                // any device type.
                ShowAdapterOption = DeviceManager.DeviceType == GarroDexModel.AEdge
                                    && ProbeModel.Type == ProbeType.BallProbe 
                                    || ProbeModel.IsCustomizableIProbe;

                // Needs at least one hard probe mounted
                if (!ProbeModel.IsProbeActive || 
                    ProbeModel.Type == ProbeType.TriggerProbe ||
                    ProbeModel.Type == ProbeType.SensorProbe)
                {
                    // Reached when no probe is active or the active probe is a trigger or sensor
                    // probe. Returning here leaves CanStartCompensation unset and attaches no
                    // event handlers.
                    _logger.Error("No hard probe is active.");
                    PromptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_Compensation_ErrorNoHardProbeActive,
                        PromptCategory.Error, PromptInputType.Ok));
                    return;
                }

                // Start is enabled and handlers are attached only after every check has passed.
                CanStartCompensation = true;
                
                AttachHandlersForCompensationEvents();
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message,
                        PromptCategory.Error, PromptInputType.Ok));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// On the start step, the base class decides whether to close. Otherwise any running
        /// compensation is cancelled first, including an active recording. If cancelling throws,
        /// the user is asked whether to close anyway and the callback gets true only for Yes; a
        /// successful cancel keeps the default Yes and closes.
        /// </summary>
        public override async void CanClose(Action<bool> callBackHandler)
        {
            if (IsOnStartStep)
            {
                base.CanClose(callBackHandler);
                return;
            }

            var wasCancelCompensationSuccessful = true;
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                await _holeCompensationManager.CancelCompensation(DeviceSerialNumber, abortIfRecording: true);
            }
            catch
            {
                wasCancelCompensationSuccessful = false;
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }

            var promptResult = PromptResult.Yes;

            if (!wasCancelCompensationSuccessful)
            {
                _logger.Error("An error occurred while canceling compensation.");
                promptResult = await PromptManager.ShowPromptAsync(new Prompt(Properties.Resources.MessageBox_Compensation_ErrorOnCancel,
                    PromptCategory.Error, PromptInputType.YesNo));
            }

            if (promptResult == PromptResult.Yes)
            {
                callBackHandler.Invoke(true);
            }
            else
            {
                callBackHandler.Invoke(false);
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Arm buttons are on while the screen is active. The start and restart paths turn them
            // off, and completion or a return to the overview turns them back on.
            ArmButtonsBehavior.Enable();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            ArmButtonsBehavior.Disable();
        }

        /// <summary>
        /// Turns off the buttons and arm-as-mouse input before the manager starts, then moves to
        /// step 1, whose StepChanged picks the compensation state and resets counters. On failure
        /// the prompt shows the exception message and the step stays as it was.
        /// </summary>
        public async Task StartCalibrationAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                ArmButtonsBehavior.Disable();

                await DisableArmAsMouseAsync();
                
                // The adapter is requested only when the option is offered for this probe and the
                // user has turned it on.
                var isAdapterEnabled = CanEnableAdapter();

                await _holeCompensationManager.StartCompensation(DeviceSerialNumber, HasGuidance, isAdapterEnabled);

                MoveToStep(1);
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Same sequence as StartCalibrationAsync, but asks the manager to reset the run instead of
        /// starting a new one.
        /// </summary>
        public async Task RestartCalibrationAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                ArmButtonsBehavior.Disable();

                await DisableArmAsMouseAsync();

                var isAdapterEnabled = CanEnableAdapter();

                await _holeCompensationManager.ResetCompensation(DeviceSerialNumber, HasGuidance, isAdapterEnabled);

                MoveToStep(1);
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Close is reached only on success. The catch returns after the finally has hidden the
        /// busy indicator, so a failed save leaves the screen open with an error prompt.
        /// </summary>
        public async Task SaveAndExitAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                await _holeCompensationManager.SaveCompensation(DeviceSerialNumber);
                CompensationSaved = true;

                MoveToStep(0);
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                return;
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }

            Close();
        }

        /// <summary>
        /// Reverses the start sequence. Arm-as-mouse input and the buttons are restored before the
        /// running compensation is cancelled and the screen returns to step 0.
        /// </summary>
        public async Task ReturnToOverviewAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                await RestoreArmAsMouseAsync();

                ArmButtonsBehavior.Enable();

                await _holeCompensationManager.CancelCompensation(DeviceSerialNumber, abortIfRecording: true);

                MoveToStep(0);
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Restores arm-as-mouse input before closing. Unlike the other command methods it does not
        /// catch exceptions, so Close runs only if the restore completes.
        /// </summary>
        public async Task CancelAsync()
        {
            await RestoreArmAsMouseAsync();

            Close();
        }

        /// <summary>
        /// Step 1 chooses among three compensation states. Guidance without the six-axis guided
        /// animation loads six slices for GuidedCompensation, guidance with that animation uses
        /// SixAxisGuidedCompensation, and no guidance uses Compensation.
        /// </summary>
        protected override void StepChanged(int previousStep)
        {
            base.StepChanged(previousStep);

            switch (CurrentStep)
            {
                case 0:
                    State = CompensationState.Overview;
                    break;
                case 1:
                    if (HasGuidance && !ShowSixAxisGuidedAnimation)
                    {
                        // Slices are built here, before the reset below, so
                        // RestartCalibrationConfigurations zeroes the new ones.
                        LoadSections(CompensationNumberOfSections);
                        State = CompensationState.GuidedCompensation;
                    }
                    else if (HasGuidance && ShowSixAxisGuidedAnimation)
                    {
                        State = CompensationState.SixAxisGuidedCompensation;
                    }
                    else if (!HasGuidance)
                    {
                        State = CompensationState.Compensation;
                    }
                    
                    break;
                case 2:
                    State = CompensationState.Results;
                    break;
            }

            // Counters and messages are reset every time step 1 is entered, on start and on
            // restart alike.
            if (CurrentStep == 1)
            {
                RestartCalibrationConfigurations();
            }
        }

        /// <summary>
        /// Also runs from LoadData, where CalibrationSections may still be empty and the loop does
        /// nothing.
        /// </summary>
        protected override void RestartCalibrationConfigurations()
        {
            base.RestartCalibrationConfigurations();

            CompensationResult = null;
            IsOnSevenAxisRotationPhase = false;
            NumberOfPoints = 0;
            NonGuidedSet = 1;
            // A 7-axis device collects 4 sets and other devices 3. The six-axis guided update
            // later replaces this count with the event's TotalSets.
            NumberOfNonGuidedSets = DeviceNumberOfAxis == 7 ? 4 : 3;
            ShowEncoderSix = true;
            ShowElbowPosition = true;
            ElbowInPosition = false;
            // When the message differs, the setter cancels any pending delayed warning and
            // publishes the cleared value at once.
            ErrorMessage = string.Empty;

            foreach (var section in CalibrationSections)
            {
                section.GoalAchievement = 0;
            }
        }

        /// <summary>
        /// Splits the full circle into numberOfSections equal slices. Notifications are off during
        /// the rebuild, so the view gets one Refresh instead of a change for each Clear and Add,
        /// and the finally turns notifications back on even if building fails.
        /// </summary>
        private void LoadSections(int numberOfSections)
        {
            var sectionAngle = 360.0 / numberOfSections;

            try
            {
                _calibrationSections.IsNotifying = false;
                _calibrationSections.Clear();

                for (var i = 0; i < numberOfSections; ++i)
                {
                    var section = new HoleCompensationSectionViewModel
                    {
                        Angle = sectionAngle,
                        RotationAngle = i * sectionAngle,
                        GoalAchievement = 0
                    };

                    _calibrationSections.Add(section);
                }
            }
            finally
            {
                _calibrationSections.IsNotifying = true;
                _calibrationSections.Refresh();
            }
        }

        /// <summary>
        /// Subscribes to every manager event this screen uses, plus device pose updates used to
        /// compute the probe angle.
        /// </summary>
        private void AttachHandlersForCompensationEvents()
        {
            _holeCompensationManager.HoleCompensationErrorMessage += OnHoleCompensationErrorMessage;
            _holeCompensationManager.HoleCompensationUpdated += OnHoleCompensationUpdated;
            _holeCompensationManager.HoleCompensation7AxisRotationUpdate += OnHoleCompensation7AxisRotationUpdate;
            _holeCompensationManager.HoleCompensationProbeAdapterUpdate += OnHoleCompensationProbeAdapterUpdate;
            _holeCompensationManager.HoleCompensationCompleted += OnHoleCompensationCompleted;
            _holeCompensationManager.HoleCompensationResults += OnHoleCompensationResults;
            _holeCompensationManager.HoleCompensationSixAxisGuidedUpdated +=
                HoleCompensationManagerOnHoleCompensationSixAxisGuidedUpdated;
            DeviceManager.GarroDexUpdate += OnDeviceInfoUpdate;
        }

        /// <summary>
        /// Refreshes the six-axis guided view from one manager update. It rebuilds or updates the
        /// encoder five and six region lists, then copies encoder angles and limits, progress
        /// counters, the elbow hint and the out-of-bounds warning.
        /// </summary>
        private void HoleCompensationManagerOnHoleCompensationSixAxisGuidedUpdated(object sender, 
            HoleCompensationSixAxisGuidedUpdateEventArgs e)
        {
            // A changed region count means new region boundaries, so the list is rebuilt. An equal
            // count keeps the existing items and only copies their state.
            if (_encoderFiveSections.Count != e.EncoderFiveRegions.Length)
            {
                UpdateBuckets(e.EncoderFiveRegions, _encoderFiveSections);
            }
            else
            {
                for (var i = 0; i < e.EncoderFiveRegions.Length; i ++) 
                {
                    _encoderFiveSections[i].Filled = e.EncoderFiveRegions[i].Filled;

                    // Encoder five regions are re-selected only during rotation and otherwise keep
                    // their previous selection. A region is selected when it lies wholly within
                    // the limits: for example, start 30 with width 20 ends at 50, which is
                    // selected for limits 0 to 60 but not for 0 to 45.
                    if (e.Rotation)
                    {
                        _encoderFiveSections[i].Selected = _encoderFiveSections[i].StartAngle >= e.EncoderFive.Min && 
                                                           _encoderFiveSections[i].StartAngle + _encoderFiveSections[i].RotationAngle <= e.EncoderFive.Max;
                    }
                }
            }

            if (_encoderSixSections.Count != e.EncoderSixRegions.Length)
            {
                UpdateBuckets(e.EncoderSixRegions, _encoderSixSections);
            }
            else
            {
                for (var i = 0; i < e.EncoderSixRegions.Length; i ++) 
                {
                    _encoderSixSections[i].Filled = e.EncoderSixRegions[i].Filled;
                    // Encoder six regions are re-selected on every update, using the same
                    // fully-inside test.
                    _encoderSixSections[i].Selected = _encoderSixSections[i].StartAngle >= e.EncoderSix.Min && 
                                                      _encoderSixSections[i].StartAngle + _encoderSixSections[i].RotationAngle <= e.EncoderSix.Max;
                }
            }

            // During rotation encoder six is hidden, which also drops it from the list built by
            // GetOutOfBoundsEncoders.
            ShowEncoderSix = !e.Rotation;
            EncoderSixAngle = e.EncoderSix.Value;
            // Out of bounds means strictly outside [Min, Max], so a value equal to either limit is
            // still in bounds.
            EncoderSixAngleOutOfBounds = e.EncoderSix.Value < e.EncoderSix.Min || e.EncoderSix.Value > e.EncoderSix.Max;

            EncoderFiveAngle = e.EncoderFive.Value;
            EncoderFiveAngleOutOfBounds = e.EncoderFive.Value < e.EncoderFive.Min || e.EncoderFive.Value > e.EncoderFive.Max;

            EncoderThreeMinAngle = e.EncoderThree.Min;
            EncoderThreeMaxAngle = e.EncoderThree.Max;
            EncoderThreeAngle = e.EncoderThree.Value;
            EncoderThreeAngleOutOfBounds = e.EncoderThree.Value < e.EncoderThree.Min || e.EncoderThree.Value > e.EncoderThree.Max;

            NumberOfPoints = e.TotalPointCount;
            NonGuidedSet = e.CurrentSet;
            NumberOfNonGuidedSets = e.TotalSets;

            // The elbow hint shows only before the first point is collected. Once NumberOfPoints
            // is above 0, the hint is hidden and marked in position even if encoder three leaves
            // its range.
            if (EncoderThreeAngleOutOfBounds && NumberOfPoints == 0)
            {
                ShowElbowPosition = true;
                ElbowInPosition = false;
            }
            else
            {
                ShowElbowPosition = false;
                ElbowInPosition = true;
            }

            // Materialized once so that Any and Join do not run the iterator twice.
            var outOfBoundsEncoders = GetOutOfBoundsEncoders().ToArray();

            // The warning lists the out-of-bounds views joined with commas. It is cleared once
            // data collection is done or when nothing is out of bounds, and it reaches the view
            // through the ErrorMessage delay.
            ErrorMessage = !e.DataCollectionDone && outOfBoundsEncoders.Any() ? string.Format(
                Resources.SixAxisGuidedHoleCompensationOutOfBoundsWarningMessage,
                string.Join(", ", outOfBoundsEncoders)) : string.Empty;
        }

        /// <summary>
        /// Yields labels in a fixed order: side, top, elbow. The side view counts only while
        /// encoder six is shown.
        /// </summary>
        private IEnumerable<string> GetOutOfBoundsEncoders()
        {
            if (ShowEncoderSix && EncoderSixAngleOutOfBounds)
            {
                yield return Resources.SixAxisGuidedHoleCompensationSideViewLabel;
            }

            if (EncoderFiveAngleOutOfBounds)
            {
                yield return Resources.SixAxisGuidedHoleCompensationTopViewLabel;
            }
 
            if (EncoderThreeAngleOutOfBounds)
            {
                yield return Resources.SixAxisGuidedHoleCompensationArmElbowLabel;
            }
        }

        /// <summary>
        /// Mirrors AttachHandlersForCompensationEvents. It dereferences the manager, so Dispose
        /// calls it before disposing and clearing that field.
        /// </summary>
        private void RemoveHandlersForCompensationEvents()
        {
            _holeCompensationManager.HoleCompensationErrorMessage -= OnHoleCompensationErrorMessage;
            _holeCompensationManager.HoleCompensationUpdated -= OnHoleCompensationUpdated;
            _holeCompensationManager.HoleCompensation7AxisRotationUpdate -= OnHoleCompensation7AxisRotationUpdate;
            _holeCompensationManager.HoleCompensationProbeAdapterUpdate -= OnHoleCompensationProbeAdapterUpdate;
            _holeCompensationManager.HoleCompensationCompleted -= OnHoleCompensationCompleted;
            _holeCompensationManager.HoleCompensationResults -= OnHoleCompensationResults;
            _holeCompensationManager.HoleCompensationSixAxisGuidedUpdated -= 
                HoleCompensationManagerOnHoleCompensationSixAxisGuidedUpdated;
            DeviceManager.GarroDexUpdate -= OnDeviceInfoUpdate;
        }

        /// <summary>
        /// The set index is copied on every update, but the rest only when the point count changes.
        /// A new point resets ErrorMessageId to OK and copies each slice's progress.
        /// </summary>
        private void OnHoleCompensationUpdated(object sender, HoleCompensationStateUpdatedEventArgs e)
        {
            NonGuidedSet = e.NonGuidedSet;
            
            if (NumberOfPoints == e.TotalPointCount)
            {
                return;
            }

            NumberOfPoints = e.TotalPointCount;
            ErrorMessageId = ProbeCompensationMessage.MessageOK;

            // Bounded by the shorter of the two lengths, so extra states are ignored, and nothing
            // is copied when no guided slices were loaded.
            for (var i = 0; i < Math.Min(_calibrationSections.Count, e.SectionsState.Length); i++)
            {
                _calibrationSections[i].GoalAchievement = e.SectionsState[i];
            }
        }

        /// <summary>
        /// Stores the result and status, then prompts by status: success as success, failed as
        /// information, invalid as error. Other statuses show no prompt, and
        /// IsCompensationResultCalculated is set in every case.
        /// </summary>
        private void OnHoleCompensationResults(object sender, CompensationResultEventArgs e)
        {
            CompensationResult = e.CompensationResult;
            CompensationStatus = e.CompensationStatus;
            switch (CompensationStatus)
            {
                case Interfaces.CompensationStatus.Success:
                    PromptManager.ShowPrompt(new Prompt(Resources.CalibrationCompletedMessage,
                        PromptCategory.Success));
                    break;
                case Interfaces.CompensationStatus.Failed:
                    PromptManager.ShowPrompt(new Prompt(Resources.CalibrationCompletedButFailedMessage,
                        PromptCategory.Information));
                    break;
                case Interfaces.CompensationStatus.Invalid:
                    PromptManager.ShowPrompt(new Prompt(Resources.CalibrationCompletedButInvalidMessage,
                        PromptCategory.Error));
                    break;
            }
            
            IsCompensationResultCalculated = true;
        }

        private void OnHoleCompensationErrorMessage(object sender, ErrorMsgEventArgs e)
        {
            ErrorMessageId = e.ErrorId;
        }

        /// <summary>
        /// Advances the step. Only when MoveToNextStep succeeds does it record the completion time,
        /// set the status to Evaluating and give back arm-as-mouse input and the buttons.
        /// </summary>
        private async void OnHoleCompensationCompleted(object sender, EventArgs e)
        {
            if (MoveToNextStep())
            {
                CompensationCompletedDateTime = DateTime.Now;
                CompensationStatus = Interfaces.CompensationStatus.Evaluating;

                await RestoreArmAsMouseAsync();

                ArmButtonsBehavior.Enable();
            }
        }

        private void OnHoleCompensation7AxisRotationUpdate(object sender, EventArgs args)
        {
            // Only ever sets the flag; RestartCalibrationConfigurations clears it for the next
            // run.
            IsOnSevenAxisRotationPhase = true;
        }

        private void OnHoleCompensationProbeAdapterUpdate(object sender, EventArgs args)
        {
            // Switches the view to adapter setup without changing the step; the next step change
            // sets the state again.
            State = CompensationState.AdapterSetup;
        }

        /// <summary>
        /// Acts only when guidance is on. It computes the probe's XY projection angle from the live
        /// pose and stores it in ProbeXyAngle, and a null angle from the manager leaves the
        /// previous value.
        /// </summary>
        private async void OnDeviceInfoUpdate(object sender, EventArgs<IGarroDexUpdate> e)
        {
            if (HasGuidance)
            {
                // For a top-seat probe, the pose becomes a matrix rotated by -π/2 through
                // RotateMat with index 1. Its Euler angles are then converted from radians to
                // degrees (factor 180/π, about 57.3) before the query. Other seats pass the
                // reported A, B and C unchanged.
                if (ProbeModel.Seat == ProbeSeat.Top)
                {
                    var matrix = new Mat4();
                    matrix.FromEulerAngles(e.Parameter.X, e.Parameter.Y, e.Parameter.Z, e.Parameter.A, e.Parameter.B, e.Parameter.C);
                    matrix.RotateMat(1, -Math.PI / 2);
                    var euler = matrix.GetEulers() * (180.0 / Math.PI);
                    var angle = await _holeCompensationManager.GetProbeVectorProjectionAngle(
                        DeviceSerialNumber, e.Parameter.X, e.Parameter.Y, e.Parameter.Z, euler[0], euler[1], euler[2]);
                    
                    if (angle == null)
                    {
                        return;
                    }

                    ProbeXyAngle = angle.Value;
                }
                else
                {
                    var angle = await _holeCompensationManager.GetProbeVectorProjectionAngle(
                        DeviceSerialNumber, e.Parameter.X, e.Parameter.Y, e.Parameter.Z, e.Parameter.A, e.Parameter.B, e.Parameter.C);
                    
                    if (angle == null)
                    {
                        return;
                    }

                    ProbeXyAngle = angle.Value;
                }
            }
        }
        
        /// <summary>
        /// The adapter is used only when the option is offered and the user has enabled it.
        /// </summary>
        private bool CanEnableAdapter()
        {
            return ShowAdapterOption && HasAdapter;
        }

        /// <summary>
        /// The six-axis and seven-axis animations depend only on axis count and guidance. The
        /// guided six-axis animation also needs one of the listed device types, so guidance on a
        /// six-axis device of another type shows neither six-axis animation.
        /// </summary>
        private void UpdateOverviewAnimationsVisibility()
        {
            ShowSixAxisAnimation = DeviceNumberOfAxis == 6 && !HasGuidance;
            ShowSevenAxisAnimation = DeviceNumberOfAxis == 7;
            ShowSixAxisGuidedAnimation = DeviceNumberOfAxis == 6 && HasGuidance && 
                (DeviceManager.DeviceType == GarroDexModel.LaserTracker ||
                 DeviceManager.DeviceType == GarroDexModel.LaserTrackerQ12 ||
                 DeviceManager.DeviceType == GarroDexModel.QuantumSeries6 ||
                 DeviceManager.DeviceType == GarroDexModel.QuantumSeries9 ||
                 DeviceManager.DeviceType == GarroDexModel.ANT2);
        }

        /// <summary>
        /// Rebuilds a region list from the manager's regions with notifications paused and one
        /// Refresh at the end. Width is EndAngle minus StartAngle: for example, 30 to 90 gives 60.
        /// </summary>
        private static void UpdateBuckets(IEnumerable<HoleCompensationSixAxisGuidedUpdateEventArgs.EncoderAngleRegion> source, 
            IObservableCollection<RegionViewModel> buckets)
        {
            buckets.IsNotifying = false;

            try
            {
                buckets.Clear();

                foreach (var encoderAngleRegion in source)
                {
                    buckets.Add(new RegionViewModel()
                    {
                        StartAngle = encoderAngleRegion.StartAngle,
                        RotationAngle = encoderAngleRegion.EndAngle - encoderAngleRegion.StartAngle,
                        Filled = encoderAngleRegion.Filled
                    });
                }
            }
            finally
            {
                buckets.IsNotifying = true;
                buckets.Refresh();
            }
        }
        /// <summary>
        /// Removes handlers before the manager is disposed, then releases the commands, the manager
        /// and the step list. The base class runs in both cases, including when disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveHandlersForCompensationEvents();
                    
                // Free managed resources
                StartCalibrationCommand = null;
                RestartCalibrationCommand = null;
                ReturnToOverviewCommand = null;
                SaveAndExitCommand = null;
                CancelCommand = null;

                if (_holeCompensationManager != null)
                {
                    _holeCompensationManager.Dispose();
                    _holeCompensationManager = null;
                }

                CalibrationSteps.Clear();
            }

            // Call base class implementation.
            base.Dispose(disposing);
        }
    }
}
