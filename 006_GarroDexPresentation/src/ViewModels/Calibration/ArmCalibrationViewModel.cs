/*
 * Runs a three-step arm compensation wizard (overview, compensation, result) whose current
 * position is the base class's CurrentStep. LoadData selects and checks the device, requires an
 * active probe, and then subscribes to the compensation manager's events. The start and restart
 * commands hand the arm to the manager and move to step 1. From then on, the manager's update,
 * error, completion and result events move the elbow indicator, show prompts and advance to the
 * result step. Closing either saves or cancels the compensation on the device, depending on a flag
 * that SaveAndExit sets, and Dispose unsubscribes from the manager before disposing it.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Behaviors;
using GarroDex.Presentation.Converters;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Probe.Calibration;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Views.Calibration;
using Caliburn.Micro;
using Velnonor.Ux.ViewModels;
using GarroDex.Interfaces;
using Log = Serilog.Log;
using Serilog;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.ViewModels.Calibration
{
    /// <summary>
    /// Implements IHelpContext, so help lookups for this screen get the fixed topic returned by
    /// HelpTopic.
    /// </summary>
    [View(typeof(CalibrationHeaderView), Context = "Header")]
    public class ArmCalibrationViewModel : CalibrationBaseViewModel, IHelpContext
    {
        #region Private Members

        private double _elbowPosition;
        private MovementDirection _direction;
        private bool _elbowAtRightPositionToStart;
        private IArmCompensationManager _armCompensationManager;
        private ArmCompensationResult _compensationResult;
        /// <summary>
        /// Used only by the error-message handler, which treats a DependencyProperty.UnsetValue
        /// result as nothing to show.
        /// </summary>
        private ProbeCompensationMessageToTextConverter _errorMsgConverter;
        private readonly ILogger _logger;
        /// <summary>
        /// Set only by SaveAndExit and cleared by CanClose the first time it reads it, so one save
        /// request cannot carry over into a later close.
        /// </summary>
        private bool _saveAndExit;

        #endregion

        #region Constructor

        public ArmCalibrationViewModel(IPromptManager promptManager, IBusyIndicatorService busyIndicatorService,
                                    IDeviceManager deviceManager, IProbesManager probesManager, IArmCompensationManager armCompensationManager)
                                    : base(promptManager, busyIndicatorService, deviceManager, probesManager)
        {
            _armCompensationManager = armCompensationManager;
            _logger = Log.ForContext(GetType());
            _errorMsgConverter = new ProbeCompensationMessageToTextConverter();
            Title = Resources.ArmCompensationTitle;
            // The step Ids match the CurrentStep values used elsewhere: MoveToStep(0) returns to
            // the overview, and MoveToStep(1) and IsOnCalibrationStep refer to the running
            // compensation. The overview step starts out selected.
            CalibrationSteps = new ObservableCollection<ProcessPhaseItemViewModel>()
            {
                new ProcessPhaseItemViewModel()
                {
                    Id = 0,
                    IsSelected = true,
                    Description = Resources.CalibrationOverviewPhase
                },
                new ProcessPhaseItemViewModel()
                {
                    Id = 1,
                    Description = Resources.CalibrationPhase
                },
                new ProcessPhaseItemViewModel()
                {
                    Id = 2,
                    Description = Resources.CalibrationResultPhase
                }
            };

            // Each wrapped method catches its own exceptions and shows them as prompts, so the
            // async lambdas do not rethrow into the command.
            ResetCalibrationCommand = new RelayCommand(async () => await ResetCalibrationAsync());

            StartCalibrationCommand = new RelayCommand(async () => await StartCalibrationAsync());

            RestartCalibrationCommand = new RelayCommand(async () => await RestartCalibrationAsync());

            ReturnToOverviewCommand = new RelayCommand(async () => await ReturnToOverviewAsync());

            SaveAndExitCommand = new RelayCommand(SaveAndExit);

            CancelCommand = new RelayCommand(Cancel);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Has no backing field, so StepChanged raises its change notification by hand whenever
        /// CurrentStep moves.
        /// </summary>
        public bool IsOnCalibrationStep => CurrentStep == 1;

        public ArmCompensationResult CompensationResult
        {
            get => _compensationResult;
            set
            {
                // The static Equals handles null on either side, so setting null twice raises only
                // one notification.
                if (Equals(value, _compensationResult)) return;
                _compensationResult = value;
                NotifyOfPropertyChange();
            }
        }

        public double ElbowPosition
        {
            get => _elbowPosition;
            set
            {
                // double.Equals treats NaN as equal to NaN, unlike ==, so repeatedly setting NaN
                // does not raise repeated notifications.
                if (value.Equals(_elbowPosition)) return;
                _elbowPosition = value;
                NotifyOfPropertyChange(() => ElbowPosition);
            }
        }

        public MovementDirection Direction
        {
            get => _direction;
            set
            {
                if (value == _direction) return;
                _direction = value;
                NotifyOfPropertyChange(() => Direction);
            }
        }

        public bool ElbowAtRightPositionToStart
        {
            get => _elbowAtRightPositionToStart;
            set
            {
                if (value.Equals(_elbowAtRightPositionToStart)) return;
                _elbowAtRightPositionToStart = value;
                NotifyOfPropertyChange(() => ElbowAtRightPositionToStart);
            }
        }

        /// <summary>
        /// MinElbowPosition and MaxElbowPosition lie 0.025 outside LeftBoundPosition and
        /// RightBoundPosition, so the allowed range reaches past each start bound.
        /// </summary>
        public double MinElbowPosition => -1.025;

        public double MaxElbowPosition => 1.025;

        /// <summary>
        /// The state handler compares incoming positions against these two bounds. A position at or
        /// beyond either bound counts as ready to start.
        /// </summary>
        public double LeftBoundPosition => -1;

        public double RightBoundPosition => 1;

        #endregion

        #region Commands

        public RelayCommand ResetCalibrationCommand { get; set; }

        public RelayCommand StartCalibrationCommand { get; set; }

        public RelayCommand RestartCalibrationCommand { get; set; }

        public RelayCommand ReturnToOverviewCommand { get; set; }

        public RelayCommand SaveAndExitCommand { get; set; }

        public RelayCommand CancelCommand { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the busy indicator for the whole load, and any exception from device selection,
        /// validation or the probe query becomes an error prompt. CanStartCompensation is only set,
        /// and the event handlers are only attached, when every check passes.
        /// </summary>
        public override async Task LoadData(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information("Load ArmCalibration");

                // The device is selected first only when the caller asks for it. Otherwise the
                // device must already be loaded and connected for the validation that follows.
                if (tryToConnectToDevice) await DeviceManager.SelectDevice(deviceSerialNumber);

                DeviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

                DeviceSerialNumber = deviceSerialNumber;

                // Clears the previous result and elbow state before the probe query, so a load
                // that fails partway still leaves the screen reset.
                RestartCalibrationConfigurations();

                var probeModel = await ProbesManager.GetActiveProbe();
                ProbeModel = probeModel;

                // An inactive probe ends the load early: CanStartCompensation stays unset and no
                // compensation events are subscribed.
                if (!probeModel.IsProbeActive)
                {
                    _logger.Error("No hard probe is active. Please select one and restart compensation.");
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_Compensation_ErrorNoHardProbeActive, PromptCategory.Error, PromptInputType.Ok, true));
                    return;
                }

                // Comparing against double.Epsilon catches only a diameter that is exactly zero or
                // subnormal. The warning is informational, and the load continues.
                if (Math.Abs(probeModel.ProbeDiameter) < double.Epsilon)
                {
                    _logger.Warning("Active probe diameter is zero");
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_WarningActiveProbeWithZeroDiameter, PromptCategory.Warning,
                                             PromptInputType.Ok, true));
                }

                CanStartCompensation = true;

                AttachHandlersForCompensationEvents();
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error, PromptInputType.Ok, true));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// At the start step this defers to the base class. Otherwise it either saves or cancels
        /// the compensation on the device and then reports the outcome to the callback.
        /// </summary>
        public override async void CanClose(Action<bool> callBackHandler)
        {
            if (IsOnStartStep)
            {
                base.CanClose(callBackHandler);
                return;
            }

            // Starts as Yes, so a save or cancel that succeeds closes the screen without asking
            // the user.
            var promptResult = PromptResult.Yes;

            if (_saveAndExit)
            {
                // Cleared before the first await, so a second close attempt made while the save is
                // running takes the cancel path.
                _saveAndExit = false;

                var saveCompensationWentWell = true;
                BusyIndicatorService.ShowBusyIndicator();
                try
                {
                    await _armCompensationManager.SaveCompensationAsync(DeviceSerialNumber);
                    CompensationSaved = true;
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "An error occurred while saving compensation.");
                    saveCompensationWentWell = false;
                }
                finally
                {
                    BusyIndicatorService.HideBusyIndicator();
                }

                if (!saveCompensationWentWell)
                {
                    // A failed save asks a Yes/No question, and the screen closes only on Yes. For
                    // example, if SaveCompensationAsync throws and the user answers No, the
                    // callback gets false, the screen stays open, and CompensationSaved remains
                    // unset.
                    promptResult = await PromptManager.ShowPromptAsync(new Prompt(Resources.MessageBox_Compensation_ErrorOnSaveAndExitCancel, PromptCategory.Error, PromptInputType.YesNo, true));
                }
            }
            else
            {
                var cancelCompensationWentWell = true;

                BusyIndicatorService.ShowBusyIndicator();
                try
                {
                    await _armCompensationManager.CancelCompensationAsync(DeviceSerialNumber);
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "An error occurred while canceling compensation.");

                    cancelCompensationWentWell = false;
                }
                finally
                {
                    BusyIndicatorService.HideBusyIndicator();
                }

                if (!cancelCompensationWentWell)
                {
                    // As with a failed save, answering No here keeps the screen open after the
                    // device cancel has failed.
                    promptResult = await PromptManager.ShowPromptAsync(new Prompt(Resources.MessageBox_Compensation_ErrorOnCancel, PromptCategory.Error, PromptInputType.YesNo, true));
                }
            }

            callBackHandler(promptResult == PromptResult.Yes);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // The arm buttons behavior is on only while this screen is active, and it is switched
            // off again in OnDeactivate.
            ArmButtonsBehavior.Enable();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            ArmButtonsBehavior.Disable();
        }

        #endregion

        #region Commands

        public async Task ResetCalibrationAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                await _armCompensationManager.ResetCompensationAsync(DeviceSerialNumber);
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

        public async Task StartCalibrationAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Steps run in order: the arm buttons are disabled and the arm stops acting as a
                // mouse before compensation starts. MoveToStep(1) is reached only if all three
                // succeed, and entering step 1 resets the result fields through StepChanged.
                ArmButtonsBehavior.Disable();
                await DisableArmAsMouseAsync();
                await _armCompensationManager.StartCompensationAsync(DeviceSerialNumber);
                MoveToStep(1);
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

        public async Task RestartCalibrationAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Performs the same sequence as StartCalibrationAsync. The error handler also
                // calls it when the probe reports HasProbeBadware.
                ArmButtonsBehavior.Disable();
                await DisableArmAsMouseAsync();
                await _armCompensationManager.StartCompensationAsync(DeviceSerialNumber);
                MoveToStep(1);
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

        public void SaveAndExit()
        {
            // The flag makes the close request take the save path in CanClose instead of the
            // cancel path.
            _saveAndExit = true;
            Close();
        }

        public async Task ReturnToOverviewAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Reverses StartCalibrationAsync: the arm goes back to acting as a mouse and the
                // buttons are re-enabled before the device compensation is cancelled and the
                // overview is shown.
                await RestoreArmAsMouseAsync();
                ArmButtonsBehavior.Enable();
                await _armCompensationManager.CancelCompensationAsync(DeviceSerialNumber);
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

        public void Cancel()
        {
            // Leaves _saveAndExit false, so CanClose cancels the compensation on the device.
            Close();
        }

        #endregion

        #region Protected Methods

        protected override void StepChanged(int previousStep)
        {
            base.StepChanged(previousStep);

            NotifyOfPropertyChange(() => IsOnCalibrationStep);

            // Only entering the compensation step clears the result, elbow position, readiness
            // flag and direction. Moving to the result step keeps them for display.
            if (CurrentStep != 1) return;
            RestartCalibrationConfigurations();
        }

        protected override void RestartCalibrationConfigurations()
        {
            base.RestartCalibrationConfigurations();

            // Each setter skips unchanged values, so only the fields that actually change raise
            // notifications.
            CompensationResult = null;
            ElbowPosition = 0;
            ElbowAtRightPositionToStart = false;
            Direction = MovementDirection.None;
        }

        #endregion

        #region Events

        /// <summary>
        /// Called from LoadData after the probe checks pass, and undone by
        /// RemoveHandlersForCompensationEvents during Dispose.
        /// </summary>
        private void AttachHandlersForCompensationEvents()
        {
            _armCompensationManager.UserCompensationErrorMessage += OnArmCompensationManagerCompensationErrorMsg;
            _armCompensationManager.UserCompensationUpdate += OnArmCompensationManagerStateChanged;
            _armCompensationManager.UserCompensationCompleted += OnArmCompensationManagerCompensationCompleted;
            _armCompensationManager.UserCompensationResults += OnArmCompensationManagerCompensationResult;
        }

        private void RemoveHandlersForCompensationEvents()
        {
            _armCompensationManager.UserCompensationErrorMessage -= OnArmCompensationManagerCompensationErrorMsg;
            _armCompensationManager.UserCompensationUpdate -= OnArmCompensationManagerStateChanged;
            _armCompensationManager.UserCompensationCompleted -= OnArmCompensationManagerCompensationCompleted;
            _armCompensationManager.UserCompensationResults -= OnArmCompensationManagerCompensationResult;
        }

        /// <summary>
        /// Mirrors each update's position and direction. Readiness is reported only before the
        /// compensation has started.
        /// </summary>
        private void OnArmCompensationManagerStateChanged(object sender, ArmCompensationStateChangedEventArgs e)
        {
            ElbowPosition = e.Position;
            Direction = e.Direction;

            if (e.Started)
            {
                ElbowAtRightPositionToStart = false;
                return;
            }
            // For example, a position of 0.5 gives false because it is neither at most -1 nor at
            // least 1, while -1.0 or 1.2 gives true.
            ElbowAtRightPositionToStart = e.Position <= LeftBoundPosition || e.Position >= RightBoundPosition;
        }

        /// <summary>
        /// An async void event handler. Informational messages and the probe-not-moved warning only
        /// prompt the user, while other errors prompt and, for HasProbeBadware, also restart the
        /// compensation.
        /// </summary>
        private async void OnArmCompensationManagerCompensationErrorMsg(object sender, ErrorMsgEventArgs e)
        {

            var convertedMessage = _errorMsgConverter.Convert(e.ErrorId, null, null, CultureInfo.CurrentCulture);
            // An id that converts to DependencyProperty.UnsetValue is dropped without any prompt.
            if (convertedMessage == System.Windows.DependencyProperty.UnsetValue) return;
            if(e.ErrorId == ProbeCompensationMessage.AutoCompFailProbeNotMoved)
            {
                PromptManager.ShowPrompt(new Prompt((string)convertedMessage, PromptCategory.Warning, PromptInputType.Ok, true));
            }
            else if (e.ErrorId == ProbeCompensationMessage.AutoCompFailHandleAngleRangeNotGreaterThan180)
            {
                PromptManager.ShowPrompt(new Prompt((string)convertedMessage, PromptCategory.Information, PromptInputType.Ok, true));
            }
            else if(e.ErrorId == ProbeCompensationMessage.AutoCompFailHandleAngleRangeTooSmall)
            {
                PromptManager.ShowPrompt(new Prompt((string)convertedMessage, PromptCategory.Information, PromptInputType.Ok, true));
            }
            else
            {
                PromptManager.ShowPrompt(new Prompt((string)convertedMessage, PromptCategory.Error, PromptInputType.Ok, true));
                // ShowPrompt does not wait for an answer, so the restart begins while the error
                // prompt is still visible.
                if (e.ErrorId == ProbeCompensationMessage.HasProbeBadware)
                {
                    await RestartCalibrationAsync();
                }
            }
        }

        private async void OnArmCompensationManagerCompensationCompleted(object sender, EventArgs e)
        {
            // Only acts when MoveToNextStep reports that the step advanced. The timestamp and
            // Evaluating status mark the start of result evaluation.
            if (MoveToNextStep())
            {
                CompensationCompletedDateTime = DateTime.Now;
                CompensationStatus = CompensationStatus.Evaluating;
                try
                {
                    await RestoreArmAsMouseAsync();
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "An error occurred while restoring arm as mouse.");
                    PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                }
                // Runs even if restoring the mouse failed, so the arm buttons are always usable
                // again on the result step.
                ArmButtonsBehavior.Enable();
            }
        }

        private void OnArmCompensationManagerCompensationResult(object sender, EventArgs<ArmCompensationResult> e)
        {
            // Replaces the Evaluating status set on completion with Success and marks the result
            // as calculated.
            CompensationStatus = CompensationStatus.Success;
            CompensationResult = e.Parameter;
            IsCompensationResultCalculated = true;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before the manager is disposed, so no event can reach this
                // view model during or after teardown.
                RemoveHandlersForCompensationEvents();

                StartCalibrationCommand = null;
                RestartCalibrationCommand = null;
                ReturnToOverviewCommand = null;
                SaveAndExitCommand = null;
                CancelCommand = null;

                _errorMsgConverter = null;

                _armCompensationManager?.Dispose();
                _armCompensationManager = null;

                // Clearing the step list empties any bound step indicator before the base class
                // disposes.
                CalibrationSteps.Clear();
            }

            base.Dispose(disposing);
        }
        #region IHelpContext
        /// <summary>
        /// A constant topic key, so every instance of this screen points to the same help topic.
        /// </summary>
        public string HelpTopic 
        {
            get 
            {
                return "ArmCompensation";  
            } 
        }
        #endregion
    }
}
