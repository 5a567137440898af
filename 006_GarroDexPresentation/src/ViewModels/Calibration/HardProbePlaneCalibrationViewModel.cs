/*
 * Runs a dialog that measures a plane with a hard probe on an arm device and stores the measured
 * plane through a compensation manager. LoadData reads the probe accuracy spec, the active probe
 * and the last stored plane, and sets DeviceSerialNumber, which every later manager call passes.
 * StartMeasurePlane disables the arm buttons and arm-as-mouse mode, subscribes to the manager and
 * device events and starts collection. Those events then drive the bindable state: point count,
 * error id, completion, computed result. Saving stores the result and publishes
 * CalibrationEndedMessage, while returning to the overview undoes the arm changes;
 * _wasArmAsMouseEnable links each disable of arm-as-mouse to its later restore.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Behaviors;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.StateMachines;
using Serilog;
using EventArgs = GarroDex.Presentation.Core.Interfaces.EventArgs<int>;
using RelayCommand = GarroDex.Presentation.Core.Patterns.RelayCommand;
using IHardProbePlaneCompensationManager = GarroDex.Presentation.Services.IHardProbePlaneCompensationManager;

namespace GarroDex.Presentation.ViewModels.Calibration
{
    /// <summary>
    /// Derives from DialogViewModelBase, whose IsActive is read by the arm-button handlers and
    /// whose Dispose(bool) is overridden at the end of the class to detach events and dispose the
    /// compensation manager.
    /// </summary>
    public class HardProbePlaneCalibrationViewModel : DialogViewModelBase
    {
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IDeviceManager _deviceManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IProbesManager _probesManager;
        private readonly IPromptManager _promptManager;
        private CompensationStatus _compensationStatus;
        private double _accuracySpec;
        private string _deviceSerialNumber;
        private ProbeCompensationMessage _errorMessage;
        /// <summary>
        /// Not readonly because Dispose disposes the manager and then clears this reference.
        /// </summary>
        private IHardProbePlaneCompensationManager _hardProbePlaneCompensationManager;
        private bool _isCalculatingPlaneMeasurementResult;
        private bool _isPlaneMeasurementCompleted;
        private IPlaneInfo _lastPlaneMeasured;
        private IPlaneInfo _planeMeasurementCompensationResult;
        private int _planeMeasureNumberOfPointsTaken;
        private ProbeBaseModel _probeModel;
        /// <summary>
        /// Null means arm-as-mouse has not been changed by this dialog. Otherwise it holds the mode
        /// found before DisableArmAsMouseAsync turned it off. A repeated disable therefore cannot
        /// overwrite the saved mode, and a restore runs only once per disable.
        /// </summary>
        private bool? _wasArmAsMouseEnable;

        public HardProbePlaneCalibrationViewModel(IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService,
            IDeviceManager deviceManager,
            IProbesManager probesManager,
            IEventAggregator eventAggregator,
            IHardProbePlaneCompensationManager hardProbePlaneCompensationManager)
        {
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _deviceManager = deviceManager;
            _probesManager = probesManager;
            _hardProbePlaneCompensationManager = hardProbePlaneCompensationManager;

            _eventAggregator = eventAggregator;

            // Each wrapped method, apart from CancelAsync, catches its own failures and turns them
            // into error prompts. A button press only needs to execute the command.
            RestartMeasurePlaneCommand = new RelayCommand(async () => { await RestartMeasurePlaneAsync(); });
            MeasurePlaneDiscardLastPointCommand = new RelayCommand(async () => { await MeasurePlaneDiscardLastPointAsync(); });
            FinishPlaneCompensationCommand = new RelayCommand(async () => { await FinishPlaneCompensationAsync(); });
            SaveMeasuredPlaneAndStartCompensationCommand = new RelayCommand(async () => { await SaveMeasuredPlaneAndStartCompensationAsync(); });
            CancelCommand = new RelayCommand(async () => { await CancelAsync(); });
            ReturnToOverviewCommand = new RelayCommand(async () => { await ReturnToOverviewAsync(); });
        }

        public string DeviceSerialNumber
        {
            get => _deviceSerialNumber;
            private set
            {
                _deviceSerialNumber = value;
                NotifyOfPropertyChange(nameof(DeviceSerialNumber));
            }
        }

        public ProbeBaseModel ProbeModel
        {
            get => _probeModel;
            private set
            {
                _probeModel = value;
                NotifyOfPropertyChange(() => ProbeModel);
            }
        }

        public double AccuracySpec
        {
            get => _accuracySpec;
            set
            {
                _accuracySpec = value;
                NotifyOfPropertyChange(nameof(AccuracySpec));
            }
        }

        /// <summary>
        /// Also raises a change for PlaneMeasureCurrentPointToMeasure, which is derived from this
        /// count. With 3 points taken, the view shows point 4 as the next to measure. Setting the
        /// same value raises nothing.
        /// </summary>
        public int PlaneMeasureNumberOfPointsTaken
        {
            get => _planeMeasureNumberOfPointsTaken;
            set
            {
                if (value == _planeMeasureNumberOfPointsTaken)
                    return;

                _planeMeasureNumberOfPointsTaken = value;
                NotifyOfPropertyChange(() => PlaneMeasureNumberOfPointsTaken);
                NotifyOfPropertyChange(() => PlaneMeasureCurrentPointToMeasure);
            }
        }

        /// <summary>
        /// Constant: the measurement uses a single point set.
        /// </summary>
        public int PlaneMeasureCurrentPointsSet => 1;

        public int PlaneMeasureCurrentPointToMeasure => PlaneMeasureNumberOfPointsTaken + 1;

        public IPlaneInfo LastPlaneMeasured
        {
            get => _lastPlaneMeasured;
            set
            {
                if (Equals(value, _lastPlaneMeasured))
                    return;

                _lastPlaneMeasured = value;
                NotifyOfPropertyChange(nameof(LastPlaneMeasured));
                NotifyOfPropertyChange(() => IsLastPlaneMeasuredValid);
            }
        }

        /// <summary>
        /// False when no plane is stored, or when all six centre and normal components are exactly
        /// 0.0. An all-zero plane is thus treated like no measurement.
        /// </summary>
        public bool IsLastPlaneMeasuredValid
        {
            get
            {
                if (LastPlaneMeasured == null)
                    return false;

                if (LastPlaneMeasured.PlaneCenter.X.Equals(0.0) &&
                    LastPlaneMeasured.PlaneCenter.Y.Equals(0.0) &&
                    LastPlaneMeasured.PlaneCenter.Z.Equals(0.0) &&
                    LastPlaneMeasured.PlaneNormal.I.Equals(0.0) &&
                    LastPlaneMeasured.PlaneNormal.J.Equals(0.0) &&
                    LastPlaneMeasured.PlaneNormal.K.Equals(0.0))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// True from the completion event until the result event has applied the computed plane.
        /// </summary>
        public bool IsCalculatingPlaneMeasurementResult
        {
            get => _isCalculatingPlaneMeasurementResult;
            protected set
            {
                _isCalculatingPlaneMeasurementResult = value;
                NotifyOfPropertyChange(nameof(IsCalculatingPlaneMeasurementResult));
            }
        }

        public bool IsPlaneMeasurementCompleted
        {
            get => _isPlaneMeasurementCompleted;
            protected set
            {
                _isPlaneMeasurementCompleted = value;
                NotifyOfPropertyChange(() => IsPlaneMeasurementCompleted);
            }
        }

        /// <summary>
        /// Unchanged values are ignored, so bindings are only notified on a real status change.
        /// </summary>
        public CompensationStatus CompensationStatus
        {
            get => _compensationStatus;
            set
            {
                if (_compensationStatus == value)
                    return;

                _compensationStatus = value;
                NotifyOfPropertyChange(() => CompensationStatus);
            }
        }

        public IPlaneInfo PlaneMeasurementCompensationResult
        {
            get => _planeMeasurementCompensationResult;
            set
            {
                _planeMeasurementCompensationResult = value;
                NotifyOfPropertyChange(() => PlaneMeasurementCompensationResult);
            }
        }

        public ProbeCompensationMessage ErrorMessageId
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                NotifyOfPropertyChange(nameof(ErrorMessageId));
            }
        }

        public RelayCommand MeasurePlaneDiscardLastPointCommand { get; set; }

        public RelayCommand RestartMeasurePlaneCommand { get; set; }

        public RelayCommand FinishPlaneCompensationCommand { get; set; }

        public RelayCommand SaveMeasuredPlaneAndStartCompensationCommand { get; set; }

        public RelayCommand ReturnToOverviewCommand { get; set; }

        public RelayCommand CancelCommand { get; set; }

        /// <summary>
        /// Must run before the measurement methods, since they pass DeviceSerialNumber, which is
        /// set only here. A failing load propagates to the caller after the busy indicator is
        /// hidden. Warnings about an uncompensated probe or a zero-diameter probe are only shown as
        /// prompts; loading still completes.
        /// </summary>
        public async Task LoadData(string deviceSerialNumber)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                Log.ForContext(GetType()).Information("Loading Hard Probe Compensation data");

                AccuracySpec = await _deviceManager.GetProbeAccuracy(deviceSerialNumber, false);
                Log.ForContext(GetType()).Information($"Probe accuracy specification set to {AccuracySpec}");

                var activeProbe = await _probesManager.GetActiveProbe();
                ProbeModel = activeProbe;
                // Reads members of the returned probe directly, so this step depends on
                // GetActiveProbe returning a probe.
                Log.ForContext(GetType()).Information($"Using probe {ProbeModel.Name}{(!string.IsNullOrWhiteSpace(ProbeModel.SerialNumber) ? $" ({ProbeModel.SerialNumber})" : string.Empty)} with {(ProbeModel.IsCalibrated ? "valid" : "invalid")} compensation at {ProbeModel.CompensationDate.ToUniversalTime()} with error {ProbeModel.CompensationTwoSigma}");

                LastPlaneMeasured = await _hardProbePlaneCompensationManager.GetPlaneInfo(deviceSerialNumber);
                // The previous plane error is logged only when its TwoSigma differs from zero, so
                // an empty stored plane adds no log line.
                if (LastPlaneMeasured != null && Math.Abs(LastPlaneMeasured.TwoSigma) > double.Epsilon)
                    Log.ForContext(GetType()).Information($"Last measured plane error {LastPlaneMeasured.TwoSigma}");

                DeviceSerialNumber = deviceSerialNumber;

                if (!ProbeModel.IsCalibrated)
                {
                    _promptManager.ShowPrompt(new Prompt(Resources.ProbeCompensationMessageErrorInvalidProbeBeingUsed,
                        PromptCategory.Warning,
                        PromptInputType.Ok,
                        true));
                }

                // Compares against double.Epsilon, so only an exactly zero diameter triggers the
                // warning.
                if (Math.Abs(activeProbe.ProbeDiameter) < double.Epsilon)
                {
                    Log.ForContext(GetType()).Warning("Active probe diameter is zero");
                    _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_WarningActiveProbeWithZeroDiameter,
                        PromptCategory.Warning, PromptInputType.Ok, true));
                }
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Takes control of the arm before collection starts. Handlers are attached before Start so
        /// that updates raised while starting are not missed. On any failure the steps are undone
        /// in reverse order (handlers, arm-as-mouse, buttons), the error is shown, and false is
        /// returned. On success the state is reset with a zero point count.
        /// </summary>
        public virtual async Task<bool> StartMeasurePlane()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                ArmButtonsBehavior.Disable();
                await DisableArmAsMouseAsync();
                AttachHandlersForMeasurePlaneEvents();
                await _hardProbePlaneCompensationManager.Start(DeviceSerialNumber);
                RestartPlaneMeasurementConfigurations();
            }
            catch (Exception e)
            {
                RemoveHandlersForMeasurePlaneEvents();
                await RestoreArmAsMouseAsync();
                ArmButtonsBehavior.Enable();
                _promptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
                Log.ForContext(GetType()).Error(e, "Could not start measure plane");
                return false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            Log.ForContext(GetType()).Information("Measure plane started");
            return true;
        }

        /// <summary>
        /// Undoes the arm changes before asking the manager to cancel, so the user regains the arm
        /// even if the cancel call fails. A failed cancel is only logged as a warning and is never
        /// rethrown. The caller's catch therefore sees only failures from the restore steps.
        /// </summary>
        public async Task CancelMeasurement()
        {
            RemoveHandlersForMeasurePlaneEvents();
            await RestoreArmAsMouseAsync();
            ArmButtonsBehavior.Enable();

            try
            {
                await _hardProbePlaneCompensationManager.Cancel(DeviceSerialNumber);
                Log.ForContext(GetType()).Information("Measure plane canceled");
            }
            catch (Exception e)
            {
                Log.ForContext(GetType()).Warning("Could not cancel measure plane: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Presses are ignored while busy, while the dialog is inactive, after collection has
        /// completed, and for any button but red. A short red press ends data collection; a red
        /// press-and-hold (next handler) discards the last point instead.
        /// </summary>
        private void HandleDeviceButtonPressed(object sender, ArmButtonEventArgs e)
        {
            if (_busyIndicatorService.IsBusyIndicatorVisible || !IsActive)
                return;

            if (IsPlaneMeasurementCompleted || e.Button != ArmButtonType.Red)
                return;

            FinishPlaneCompensationCommand.Execute(null);
        }

        private void HandleDeviceButtonPressAndHold(object sender, ArmButtonEventArgs e)
        {
            if (_busyIndicatorService.IsBusyIndicatorVisible || !IsActive)
                return;

            if (IsPlaneMeasurementCompleted || e.Button != ArmButtonType.Red)
                return;

            MeasurePlaneDiscardLastPointCommand.Execute(null);
        }

        /// <summary>
        /// Disables buttons and arm-as-mouse again because the completion handler gave them back to
        /// the user. If they were not yet restored, DisableArmAsMouseAsync does nothing because the
        /// saved mode is still held. The event handlers attached by StartMeasurePlane stay
        /// attached. A failed reset leaves the current state untouched and shows the error.
        /// </summary>
        public async Task RestartMeasurePlaneAsync()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                ArmButtonsBehavior.Disable();
                await DisableArmAsMouseAsync();
                await _hardProbePlaneCompensationManager.Reset(DeviceSerialNumber);
                Log.ForContext(GetType()).Information("Measure plane restarted");
                RestartPlaneMeasurementConfigurations();
            }
            catch (Exception e)
            {
                _promptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
                Log.ForContext(GetType()).Error(e, "Could not restart measure plane");
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// The flags and the result are reset only after a successful discard, and the point count
        /// is kept. The count changes only through OnHardProbePlaneCompensationStateChanged, from
        /// the value the manager reports.
        /// </summary>
        public async Task MeasurePlaneDiscardLastPointAsync()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                await _hardProbePlaneCompensationManager.DiscardLastPoint(DeviceSerialNumber);
            }
            catch (Exception e)
            {
                _promptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
                Log.ForContext(GetType()).Error(e, "Could not discard last measured point");
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            RestartPlaneMeasurementConfigurations(false);
        }

        /// <summary>
        /// Only asks the manager to close data collection. Completion and the computed plane come
        /// back through the completion and result events, not from this call.
        /// </summary>
        public async Task FinishPlaneCompensationAsync()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                await _hardProbePlaneCompensationManager.CompleteDataCollection(DeviceSerialNumber);
            }
            catch (Exception e)
            {
                _promptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
                Log.ForContext(GetType()).Error(e, "Could not finish plane compensation");
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Completes compensation, then stores the computed plane for the device and shows it as
        /// the last measured plane, then detaches the event handlers. CalibrationEndedMessage is
        /// published only if all of these succeed, and after the busy indicator is hidden. A
        /// failure leaves the handlers attached, so the user can still restart or discard.
        /// </summary>
        public async Task SaveMeasuredPlaneAndStartCompensationAsync()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                await _hardProbePlaneCompensationManager.CompleteCompensation(DeviceSerialNumber);
                await _hardProbePlaneCompensationManager.SetPlaneInfo(DeviceSerialNumber,
                    PlaneMeasurementCompensationResult);
                LastPlaneMeasured = PlaneMeasurementCompensationResult;
                RemoveHandlersForMeasurePlaneEvents();
            }
            catch (Exception e)
            {
                _promptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
                Log.ForContext(GetType()).Error(e, "Could not save plane compensation");
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            await _eventAggregator.PublishOnUIThreadAsync(new CalibrationEndedMessage());
        }

        /// <summary>
        /// Only requests cancellation through the event aggregator; no arm or manager cleanup
        /// happens here.
        /// </summary>
        public async Task CancelAsync()
        {
            await _eventAggregator.PublishOnUIThreadAsync(new CancelCalibrationRequestedMessage());
        }

        /// <summary>
        /// CancelMeasurement restores the arm and cancels the manager.
        /// CalibrationReturnToOverviewMessage is published only if no exception escaped it.
        /// </summary>
        public async Task ReturnToOverviewAsync()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                await CancelMeasurement();
            }
            catch (Exception e)
            {
                _promptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
                Log.ForContext(GetType()).Error(e, "Could not return to overview");
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            await _eventAggregator.PublishOnUIThreadAsync(new CalibrationReturnToOverviewMessage());
        }

        /// <summary>
        /// With clearPointsTaken false (the discard path), the error, flags, status and result are
        /// reset but the point count is kept.
        /// </summary>
        private void RestartPlaneMeasurementConfigurations(bool clearPointsTaken = true)
        {
            ErrorMessageId = ProbeCompensationMessage.ErrorNone;
            IsPlaneMeasurementCompleted = false;
            IsCalculatingPlaneMeasurementResult = false;
            CompensationStatus = CompensationStatus.None;
            PlaneMeasurementCompensationResult = null;

            if (!clearPointsTaken)
                return;

            PlaneMeasureNumberOfPointsTaken = 0;
        }

        /// <summary>
        /// Each call adds one subscription per event, so it must be balanced by
        /// RemoveHandlersForMeasurePlaneEvents. StartMeasurePlane is the only caller in this class.
        /// </summary>
        private void AttachHandlersForMeasurePlaneEvents()
        {
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationUpdate +=
                OnHardProbePlaneCompensationStateChanged;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationErrorMessage +=
                OnHardProbePlaneCompensationErrorMsg;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationCompleted +=
                OnHardProbePlaneCompensationCompleted;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationResults += OnHardProbePlaneCompensationResult;
            _deviceManager.DeviceButtonPressed += HandleDeviceButtonPressed;
            _deviceManager.DeviceButtonPressAndHold += HandleDeviceButtonPressAndHold;
        }

        /// <summary>
        /// Called from several exit paths (failed start, save, cancel, Dispose). Removing a
        /// delegate that is not subscribed leaves a standard event unchanged.
        /// </summary>
        private void RemoveHandlersForMeasurePlaneEvents()
        {
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationUpdate -=
                OnHardProbePlaneCompensationStateChanged;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationErrorMessage -=
                OnHardProbePlaneCompensationErrorMsg;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationCompleted -=
                OnHardProbePlaneCompensationCompleted;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationResults -=
                OnHardProbePlaneCompensationResult;
            _deviceManager.DeviceButtonPressed -= HandleDeviceButtonPressed;
            _deviceManager.DeviceButtonPressAndHold -= HandleDeviceButtonPressAndHold;
        }

        /// <summary>
        /// EventArgs here is the EventArgs&lt;int&gt; alias, and Parameter carries the manager's
        /// point count. Accepting an update clears any earlier error id.
        /// </summary>
        private void OnHardProbePlaneCompensationStateChanged(object sender, EventArgs e)
        {
            ErrorMessageId = ProbeCompensationMessage.ErrorNone;
            PlaneMeasureNumberOfPointsTaken = e.Parameter;
        }

        private void OnHardProbePlaneCompensationErrorMsg(object sender, ErrorMsgEventArgs e)
        {
            ErrorMessageId = e.ErrorId;
        }

        /// <summary>
        /// async void because it is an event handler, so exceptions from the restore step are not
        /// returned to the manager. The guard ignores repeated completion events.
        /// IsCalculatingPlaneMeasurementResult stays true until OnHardProbePlaneCompensationResult
        /// clears it. The arm mode and buttons are handed back so the user can act on the result.
        /// </summary>
        private async void OnHardProbePlaneCompensationCompleted(object sender, System.EventArgs eventArgs)
        {
            if (IsPlaneMeasurementCompleted)
                return;

            ErrorMessageId = ProbeCompensationMessage.ErrorNone;
            IsPlaneMeasurementCompleted = true;
            IsCalculatingPlaneMeasurementResult = true;
            await RestoreArmAsMouseAsync();
            ArmButtonsBehavior.Enable();
        }

        /// <summary>
        /// The log line reads TwoSigma from the received plane. Only Success and Failed show a
        /// prompt; any other status just updates the properties.
        /// </summary>
        private void OnHardProbePlaneCompensationResult(object sender, HardProbePlaneCompensationResultEventArgs e)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                CompensationStatus = e.CompensationStatus;
                PlaneMeasurementCompensationResult = e.PlaneInfo;
                Log.ForContext(GetType()).Information(
                    $"Plane compensation {(e.CompensationStatus == CompensationStatus.Success ? "succeeded" : "failed")} with error {PlaneMeasurementCompensationResult.TwoSigma}");
                switch (e.CompensationStatus)
                {
                    case CompensationStatus.Success:
                        _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_PlaneMeasurementSucceeded,
                            PromptCategory.Success));
                        break;
                    case CompensationStatus.Failed:
                        _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_PlaneMeasurementFailed,
                            PromptCategory.Information));
                        break;
                }

                IsCalculatingPlaneMeasurementResult = false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Reads the current arm-as-mouse mode only when none is saved, then switches it off
        /// through the helper with a 15000 ms limit. Nested or repeated disables keep the mode
        /// found before the first one.
        /// </summary>
        protected async Task DisableArmAsMouseAsync()
        {
            if (!_wasArmAsMouseEnable.HasValue)
            {
                _wasArmAsMouseEnable = _deviceManager.Device.ArmAsMouse;
                await AsyncTaskHelper.ExecuteTaskWithTimeOut<bool>(() => _deviceManager.Device.EnableArmAsMouse(false), null, 15000);
            }
        }

        /// <summary>
        /// Re-applies the saved mode, then polls Device.ArmAsMouse until the device reports it; the
        /// helper bounds this wait at 15000 ms. Clearing the saved value lets the next disable read
        /// the device afresh.
        /// </summary>
        protected async Task RestoreArmAsMouseAsync()
        {
            if (_wasArmAsMouseEnable.HasValue)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                {
                    _deviceManager.Device.EnableArmAsMouse(_wasArmAsMouseEnable.Value);
                    while (_deviceManager.Device.ArmAsMouse != _wasArmAsMouseEnable.Value)
                    { }
                }, 15000);
                _wasArmAsMouseEnable = null;
            }
        }

        /// <summary>
        /// Only the managed path does work. It drops the command references, detaches all manager
        /// and device handlers, then disposes the compensation manager and clears the field so it
        /// is disposed at most once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RestartMeasurePlaneCommand = null;
                MeasurePlaneDiscardLastPointCommand = null;
                FinishPlaneCompensationCommand = null;
                SaveMeasuredPlaneAndStartCompensationCommand = null;
                CancelCommand = null;
                ReturnToOverviewCommand = null;

                RemoveHandlersForMeasurePlaneEvents();

                if (_hardProbePlaneCompensationManager != null)
                {
                    _hardProbePlaneCompensationManager.Dispose();
                    _hardProbePlaneCompensationManager = null;
                }
            }
        }
    }
}
