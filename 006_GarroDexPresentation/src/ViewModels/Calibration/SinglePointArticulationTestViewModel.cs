/*
 * Runs a single-point articulation test on a connected arm through three steps: overview (0),
 * execution (1) and results (2). LoadData checks the device and the active probe, decides which
 * test variant applies from the device type and encoder count, and subscribes to the test
 * manager's events. The commands start, reset or cancel the test through that manager and move
 * between steps, while its events feed the elbow position, probe-rotation prompts, completion and
 * the final result into bindable properties. GenerateReport turns that result into a CSV file, and
 * Dispose detaches from the manager and disposes it.
 */
namespace GarroDex.Presentation.ViewModels.Calibration
{
    using DataModels;
    using DataModels.Probe.Calibration;
    using DataModels.Prompts;
    using Attributes;
    using Behaviors;
    using Converters;
    using Core.Patterns;
    using Core.Services;
    using Velnonor.Ux.ViewModels;
    using Helpers;
    using Interfaces;
    using Properties;
    using Serilog;
    using Services;
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Windows;
    using Views.Calibration;
    using System.Threading.Tasks;
    using CompensationStatus = Interfaces.CompensationStatus;
    using GarroDex.Interfaces;
    using ISpatManager = GarroDex.Presentation.Services.ISpatManager;

    [View(typeof(CalibrationHeaderView), Context = "Header")]
    public class SinglePointArticulationTestViewModel : CalibrationBaseViewModel, IHelpContext
    {
        /// <summary>
        /// The logger is created per concrete type in the constructor, so log entries carry this
        /// class as their context.
        /// </summary>
        private readonly ILogger _logger;

        public IFileManager FileManager { get; protected set; }

        /// <summary>
        /// True only while the execution step is shown. StepChanged raises its notification because
        /// the property is computed from CurrentStep.
        /// </summary>
        public bool IsOnCalibrationStep => CurrentStep == 1;

        private SpatResult _compensationResult;
        private MovementDirection _direction;
        private bool _elbowAtRightPositionToStart;
        private double _elbowPosition;
        private ProbeCompensationMessageToTextConverter _errorMsgConverter;

        /// <summary>
        /// This manager is shared by the command methods, the event handlers and CanClose. Dispose
        /// disposes it and sets it to null.
        /// </summary>
        private ISpatManager _spatManager;

        public SpatResult CompensationResult
        {
            get => _compensationResult;
            private set => Set(ref _compensationResult, value);
        }

        public double ElbowPosition
        {
            get => _elbowPosition;
            set => Set(ref _elbowPosition, value);
        }

        public MovementDirection Direction
        {
            get => _direction;
            set => Set(ref _direction, value);
        }

        public bool ElbowAtRightPositionToStart
        {
            get => _elbowAtRightPositionToStart;
            set => Set(ref _elbowAtRightPositionToStart, value);
        }

        /// <summary>
        /// The next four fields track the probe-rotation phase on seven-axis devices.
        /// SpatManagerOnStateChanged resets them before the test starts and advances them once it
        /// is running.
        /// </summary>
        private bool _rotateProbe;
        private bool _startedAtLeftPosition;
        private bool _probeRotated;
        private bool _probeInRotationStep;

        public bool RotateProbe
        {
            get => _rotateProbe;
            set => Set(ref _rotateProbe, value);
        }

        public double MinElbowPosition => -0.92;
        public double MaxElbowPosition => 0.92;
        public double LeftBoundPosition => -0.8888888888888888;
        public double RightBoundPosition => 0.8888888888888888;

        /// <summary>
        /// Set once in LoadData. The legacy flag is true for any device type outside the five
        /// listed there. The other two are true only for non-legacy devices with exactly six or
        /// seven encoders, so a non-legacy device with another count leaves all three false.
        /// </summary>
        public bool IsLegacySpat { get; private set; }
        public bool IsIsoSpat { get; private set; }
        public bool Is7AxisIsoSpat { get; private set; }

        public RelayCommand StartTestCommand { get; set; }
        public RelayCommand RestartTestCommand { get; set; }
        public RelayCommand ReturnToOverviewCommand { get; set; }
        public RelayCommand GenerateReportCommand { get; set; }
        public RelayCommand CancelTestCommand { get; set; }
        public RelayCommand ExitTestCommand { get; set; }

        public string HelpTopic => "Spat";

        public SinglePointArticulationTestViewModel(
            IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService,
            IDeviceManager deviceManager,
            IProbesManager probesManager,
            IFileManager fileManager,
            ISpatManager spatManager)
            : base(promptManager, busyIndicatorService, deviceManager, probesManager)
        {
            FileManager = fileManager;
            _spatManager = spatManager;
            _logger = Log.ForContext(GetType());
            _errorMsgConverter = new ProbeCompensationMessageToTextConverter();

            Title = Resources.SinglePointArticulationTestTitle;

            // The Ids 0 to 2 match the step numbers passed to MoveToStep and tested against
            // CurrentStep elsewhere in this class.
            CalibrationSteps = new ObservableCollection<ProcessPhaseItemViewModel>
            {
                new ProcessPhaseItemViewModel { Id = 0, IsSelected = true, Description = Resources.OverviewPhase },
                new ProcessPhaseItemViewModel { Id = 1, Description = Resources.ExecutionPhase },
                new ProcessPhaseItemViewModel { Id = 2, Description = Resources.ResultsPhase },
            };

            // Async methods are wrapped in lambdas so each command fires the task without awaiting
            // it; each of these methods catches its own exceptions except CancelTestAsync.
            StartTestCommand = new RelayCommand(async () => { await StartTestAsync(); });
            RestartTestCommand = new RelayCommand(async () => { await RestartTestAsync(); });
            ReturnToOverviewCommand = new RelayCommand(async () => { await ReturnToOverviewAsync(); });
            GenerateReportCommand = new RelayCommand(GenerateReport);
            CancelTestCommand = new RelayCommand(async () => { await CancelTestAsync(); });
            ExitTestCommand = new RelayCommand(ExitTest);
        }

        /// <summary>
        /// Any exception in connecting, validating or reading the probe is shown as an error
        /// prompt, and the busy indicator is always hidden afterwards. Test events reach this view
        /// model only if the probe check passes, because the handlers are attached at the end of
        /// the try block. A zero probe diameter only warns and does not stop loading.
        /// </summary>
        public override async Task LoadData(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {
            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Load SinglePointArticulationTest");

                if (tryToConnectToDevice)
                {
                    await DeviceManager.SelectDevice(deviceSerialNumber);
                }

                DeviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
                DeviceSerialNumber = deviceSerialNumber;
                IsLegacySpat = DeviceManager.DeviceType != GarroDexModel.Quantum &&
                               DeviceManager.DeviceType != GarroDexModel.QuantumS &&
                               DeviceManager.DeviceType != GarroDexModel.CobaltArm &&
                               DeviceManager.DeviceType != GarroDexModel.Edge &&
                               DeviceManager.DeviceType != GarroDexModel.Prime;
                IsIsoSpat = !IsLegacySpat && DeviceManager.DeviceNumberOfEncoders == 6;
                Is7AxisIsoSpat = !IsLegacySpat && DeviceManager.DeviceNumberOfEncoders == 7;

                // Clears any earlier result and elbow state before the probe is checked, so a
                // failed load still leaves the view in its initial state.
                RestartCalibrationConfigurations();

                var probe = await ProbesManager.GetActiveProbe();

                ProbeModel = probe;

                // With no active probe, CanStartCompensation is never set and no handlers are
                // attached, so the test cannot start.
                if (!probe.IsProbeActive)
                {
                    _logger.Error("No hard probe is active.");
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_Compensation_ErrorNoHardProbeActive, PromptCategory.Error, PromptInputType.Ok, true));
                    return;
                }

                if (Math.Abs(probe.ProbeDiameter) < double.Epsilon)
                {
                    _logger.Warning("Active probe diameter is zero");
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_WarningActiveProbeWithZeroDiameter, PromptCategory.Warning, PromptInputType.Ok, true));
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
        /// Cancels the running test before allowing the close. If that cancel throws, the user is
        /// asked yes or no, and only Yes lets the window close. On the overview step nothing is
        /// running, so the base decides at once.
        /// </summary>
        public override async void CanClose(Action<bool> callBackHandler)
        {
            // Close without prompt if on overview.
            if (this.IsOnStartStep)
            {
                base.CanClose(callBackHandler);
                return;
            }

            var wasCancelCompensationSuccessful = true;

            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await _spatManager.CancelTest(DeviceSerialNumber);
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
                _logger.Error("An error occurred while canceling SPAT.");
                promptResult = await PromptManager.ShowPromptAsync(new Prompt(Resources.MessageBox_SPAT_ErrorOnCancel, PromptCategory.Error, PromptInputType.YesNo, true));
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

        /// <summary>
        /// Arm buttons are enabled while this view is active and disabled when it is deactivated;
        /// the test methods also switch them around the run.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            ArmButtonsBehavior.Enable();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            ArmButtonsBehavior.Disable();
        }

        /// <summary>
        /// The arm buttons and the arm's mouse mode are turned off before the manager starts the
        /// test, and the view moves to the execution step only after the start succeeds. On failure
        /// the step stays unchanged and the message is shown.
        /// </summary>
        public async Task StartTestAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                ArmButtonsBehavior.Disable();
                await DisableArmAsMouseAsync();

                await _spatManager.StartTest(DeviceSerialNumber);

                MoveToStep(1);
            }
            catch (Exception e)
            {
                PromptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Follows the same order as StartTestAsync but asks the manager to reset the test instead
        /// of starting a new one.
        /// </summary>
        public async Task RestartTestAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                ArmButtonsBehavior.Disable();
                await DisableArmAsMouseAsync();

                await _spatManager.ResetTest(DeviceSerialNumber);

                MoveToStep(1);
            }
            catch (Exception e)
            {
                PromptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// The arm's mouse mode and buttons are restored before the test is cancelled. If the
        /// cancel throws, they stay restored but the view remains on the current step.
        /// </summary>
        public async Task ReturnToOverviewAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                await RestoreArmAsMouseAsync();
                ArmButtonsBehavior.Enable();

                await _spatManager.CancelTest(DeviceSerialNumber);

                MoveToStep(0);
            }
            catch (Exception e)
            {
                PromptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        public void ExitTest()
        {
            Close();
        }

        /// <summary>
        /// Restores the arm's mouse mode first, then closes without cancelling here. Unlike the
        /// other async commands, this one has no catch.
        /// </summary>
        public async Task CancelTestAsync()
        {
            await RestoreArmAsMouseAsync();
            Close();
        }

        /// <summary>
        /// Nothing happens without report data. Cancelling the file dialog also returns quietly.
        /// Otherwise the file is written and opened with its default handler, and a failed save
        /// shows an error prompt instead.
        /// </summary>
        public void GenerateReport()
        {
            if (CompensationResult?.ReportData == null)
            {
                _logger.Error("An error occurred while loading the report.");
                PromptManager.ShowPrompt(new Prompt(Resources.SPATLoadReport_ErrorMessage, PromptCategory.Error));
                return;
            }

            var defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var fileName = FileManager.SelectFileNameAndPath(Resources.SpatReportDefaultName, defaultPath, $"{Resources.SpatReportFileTypeDesc} (*.csv)|*.csv");

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            var converter = new CompensationStatusToTextConverter();
            var lengthUnit = AppGlobalSettings.Instance.SelectedLengthUnit;
            var calibrationPoints = "";

            // Adds one CSV row per point taken: its 1-based number, then X, Y and Z converted from
            // millimetres into the selected unit, ending with CRLF. The first point becomes
            // "1,x,y,z". SpatPoints must hold at least PointsTaken entries.
            for (var i = 0; i < CompensationResult.ReportData.PointsTaken; i++)
            {
                calibrationPoints += $"{i + 1},{LengthUnitHelper.ConvertAndReturnFormatedString(LengthUnitEnum.Millimeter, lengthUnit, CompensationResult.ReportData.SpatPoints[i].X)},{LengthUnitHelper.ConvertAndReturnFormatedString(LengthUnitEnum.Millimeter, lengthUnit, CompensationResult.ReportData.SpatPoints[i].Y)},{LengthUnitHelper.ConvertAndReturnFormatedString(LengthUnitEnum.Millimeter, lengthUnit, CompensationResult.ReportData.SpatPoints[i].Z)}\r\n";
            }

            var template = Resources.SpatReportTemplate;
            // The template receives fifteen values by position: user, computer, serial number,
            // certification date, current time, unit, probe compensation error, probe compensation
            // date, status text, arm spec, point count, point rows and the three per-axis
            // max-minus-min-over-two values. Lengths are converted from millimetres and dates are
            // shown in local time.
            var fileContent = string.Format(template,
                CompensationResult.ReportData.UserName,
                CompensationResult.ReportData.ComputerName,
                CompensationResult.ReportData.GarroDexSerialNumber,
                CompensationResult.ReportData.CertificationDate.ToLocalTime().ToString(Resources.DateTimeFormatStr),
                CompensationResult.ReportData.CurrentTime.ToLocalTime().ToString(Resources.DateTimeFormatStr),
                lengthUnit,
                LengthUnitHelper.ConvertAndReturnFormatedString(LengthUnitEnum.Millimeter, lengthUnit, CompensationResult.ReportData.ProbeCompensationError),
                CompensationResult.ReportData.ProbeCompensationDate.ToLocalTime().ToString(Resources.DateTimeFormatStr),
                converter.Convert(CompensationResult.Status, null, null, CultureInfo.CurrentCulture),
                LengthUnitHelper.ConvertAndReturnFormatedString(LengthUnitEnum.Millimeter, lengthUnit, CompensationResult.ArmSpec),
                CompensationResult.ReportData.PointsTaken,
                calibrationPoints,
                LengthUnitHelper.ConvertAndReturnFormatedString(LengthUnitEnum.Millimeter, lengthUnit, CompensationResult.ReportData.MaxMinusMinOverTwoX),
                LengthUnitHelper.ConvertAndReturnFormatedString(LengthUnitEnum.Millimeter, lengthUnit, CompensationResult.ReportData.MaxMinusMinOverTwoY),
                LengthUnitHelper.ConvertAndReturnFormatedString(LengthUnitEnum.Millimeter, lengthUnit, CompensationResult.ReportData.MaxMinusMinOverTwoZ));

            if (!FileManager.SaveFile(fileName, fileContent))
            {
                PromptManager.ShowPrompt(new Prompt(Resources.SPATSaveReport_ErrorMessage, PromptCategory.Error));
                return;
            }

            FileManager.OpenFileWithDefaultHandler(fileName);
        }

        /// <summary>
        /// Entering the execution step clears the previous result and elbow state, so a restart or
        /// a second run begins with no stale values.
        /// </summary>
        protected override void StepChanged(int previousStep)
        {
            base.StepChanged(previousStep);

            NotifyOfPropertyChange(() => IsOnCalibrationStep);

            if (CurrentStep != 1)
            {
                return;
            }

            RestartCalibrationConfigurations();
        }

        /// <summary>
        /// Must be balanced by RemoveHandlersForCompensationEvents, which Dispose calls, so the
        /// manager stops calling into this view model once it is disposed.
        /// </summary>
        private void AttachHandlersForCompensationEvents()
        {
            _spatManager.SpatErrorMessage += SpatManagerOnTestErrorMsg;
            _spatManager.SpatUpdate += SpatManagerOnStateChanged;
            _spatManager.SpatCompleted += SpatManagerTestCompleted;
            _spatManager.SpatResults += SpatManagerTestResult;
        }

        private void RemoveHandlersForCompensationEvents()
        {
            _spatManager.SpatErrorMessage -= SpatManagerOnTestErrorMsg;
            _spatManager.SpatUpdate -= SpatManagerOnStateChanged;
            _spatManager.SpatCompleted -= SpatManagerTestCompleted;
            _spatManager.SpatResults -= SpatManagerTestResult;
        }

        /// <summary>
        /// Messages that the converter cannot turn into text come back as UnsetValue and are
        /// ignored. An arm-moved message becomes a warning prompt with no log entry, and every
        /// other message is logged and shown as an error.
        /// </summary>
        private void SpatManagerOnTestErrorMsg(object sender, ErrorMsgEventArgs e)
        {
            var text = _errorMsgConverter.Convert(e.ErrorId, null, null, CultureInfo.CurrentCulture);

            if (text == DependencyProperty.UnsetValue)
            {
                return;
            }

            if (e.ErrorId == ProbeCompensationMessage.ArmMoved)
            {
                PromptManager.ShowPrompt(new Prompt((string)text, PromptCategory.Warning, PromptInputType.Ok, true));
            }
            else
            {
                _logger.Error((string)text);
                PromptManager.ShowPrompt(new Prompt((string)text, PromptCategory.Error, PromptInputType.Ok, true));
            }
        }

        /// <summary>
        /// Before the test starts, the elbow counts as ready only at or beyond either bound; for
        /// example, -0.9 is ready and 0.5 is not. On seven-axis devices that pre-start update also
        /// records which side the elbow started from and clears the rotation state.
        /// </summary>
        private void SpatManagerOnStateChanged(object sender, ArmCompensationStateChangedEventArgs e)
        {
            ElbowPosition = e.Position;
            Direction = e.Direction;

            if (e.Started)
            {
                ElbowAtRightPositionToStart = false;

                // After the start, rotation is tracked only on seven-axis devices and only until
                // the probe has been rotated once.
                if (!Is7AxisIsoSpat || _probeRotated)
                {
                    return;
                }

                // Rotation is due when the elbow reaches the bound opposite its start. For a start
                // at -0.9, an update at 0.9 sets RotateProbe, and a later update at 0.5, back
                // inside the bound, marks the probe rotated and clears RotateProbe. Updates after
                // that return early.
                _probeInRotationStep = _startedAtLeftPosition ? e.Position >= RightBoundPosition : e.Position <= LeftBoundPosition;

                if (_probeInRotationStep && !RotateProbe)
                {
                    RotateProbe = true;
                }

                if (RotateProbe &&
                    !_probeInRotationStep)
                {
                    _probeRotated = true;
                    RotateProbe = false;
                }

                return;
            }

            ElbowAtRightPositionToStart = e.Position <= LeftBoundPosition || e.Position >= RightBoundPosition;

            if (!Is7AxisIsoSpat)
            {
                return;
            }

            RotateProbe = false;
            _startedAtLeftPosition = e.Position <= LeftBoundPosition;
            _probeRotated = false;
            _probeInRotationStep = false;
        }

        /// <summary>
        /// If MoveToNextStep does not succeed, the completion is ignored. Otherwise the time is
        /// stamped, the status is set to evaluating until the result event supplies the final one,
        /// and the arm's mouse mode and buttons are restored.
        /// </summary>
        private async void SpatManagerTestCompleted(object sender, EventArgs e)
        {
            if (!MoveToNextStep())
            {
                return;
            }

            CompensationCompletedDateTime = DateTime.Now;
            CompensationStatus = CompensationStatus.Evaluating;
            await RestoreArmAsMouseAsync();
            ArmButtonsBehavior.Enable();
        }

        /// <summary>
        /// The result event supplies both the status and the data used by GenerateReport, and
        /// IsCompensationResultCalculated is set to mark that a result has arrived.
        /// </summary>
        private void SpatManagerTestResult(object sender, Core.Interfaces.EventArgs<SpatResult> result)
        {
            CompensationStatus = result.Parameter.Status;
            CompensationResult = result.Parameter;
            IsCompensationResultCalculated = true;
        }

        /// <summary>
        /// Clears the result that GenerateReport relies on and puts the elbow indicator back to
        /// centre with no direction.
        /// </summary>
        protected override void RestartCalibrationConfigurations()
        {
            base.RestartCalibrationConfigurations();
            CompensationResult = null;
            ElbowPosition = 0;
            ElbowAtRightPositionToStart = false;
            Direction = MovementDirection.None;
        }

        /// <summary>
        /// The handlers are detached before the manager is disposed and set to null. After this,
        /// the commands and the converter are null, so this instance cannot be reused.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveHandlersForCompensationEvents();

                StartTestCommand = null;
                RestartTestCommand = null;
                ReturnToOverviewCommand = null;
                GenerateReportCommand = null;
                CancelTestCommand = null;
                ExitTestCommand = null;

                _errorMsgConverter = null;

                _spatManager?.Dispose();
                _spatManager = null;

                CalibrationSteps.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
