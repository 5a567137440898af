/*
 * Runs the user through a three-phase sphere calibration of a probe: an overview, a point-capture
 * phase driven by arm events, and a result phase where the compensation can be saved. LoadData
 * checks the device and active probe, loads any known master sphere diameter, and subscribes to
 * the compensation manager and device events. Once those handlers are attached, manager events
 * push state, errors, adapter prompts, completion and results into bindable properties. Device
 * updates are validated and rescaled for the angle graphs. The command methods start, reset,
 * discard, cancel or save through the manager and move between steps, while arm buttons and
 * arm-as-mouse are switched off during capture and restored afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Caliburn.Micro;
using Velnonor.Ux.ViewModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Probe.Calibration;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Views.Calibration;
using Serilog;
using Settings = GarroDex.Presentation.Properties.Settings;
using GarroDex.Presentation.Behaviors;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.StateMachines;
using ISphereCompensationManager = GarroDex.Presentation.Services.ISphereCompensationManager;

namespace GarroDex.Presentation.ViewModels.Calibration
{
    /// <summary>
    /// Associates CalibrationHeaderView with this view model under the "Header" context, alongside
    /// its main view.
    /// </summary>
    [View(typeof(CalibrationHeaderView), Context = "Header")]
    public class SphereCalibrationViewModel : CalibrationBaseViewModel, IHelpContext
    {
        /// <summary>
        /// Serilog logger tagged with the concrete type in the constructor.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Used by StartCalibrationAsync to check the bound input fields before anything is sent to
        /// the device.
        /// </summary>
        private readonly IValidationManager _validationManager;

        #region Private fields

        /// <summary>
        /// Latest point validation from the manager, with its graph values already rescaled by
        /// RescaleAngles.
        /// </summary>
        private ISphereCompensationValidation _anglesValidation;

        /// <summary>
        /// Result object from the manager's result event; cleared back to null by
        /// RestartCalibrationConfigurations.
        /// </summary>
        private IProbeCompensation _compensationResult;

        /// <summary>
        /// Diameter computed by the compensation, as reported in the result event; reset to 0 when
        /// a new calibration starts.
        /// </summary>
        private double _compensationSphereDiameter;

        // Information received after each point's calibration
        private SphereCompensationState _compensationState;

        // Real time information that is updated every 100ms
        private IGarroDexUpdate _deviceInfoUpdate;

        /// <summary>
        /// Encoder count copied from the device in LoadData; HelpTopic uses it to pick a help page.
        /// </summary>
        private int _deviceNumberOfAxis;

        /// <summary>
        /// Backing field for HasGuidance, seeded from user settings in the constructor without
        /// saving them again.
        /// </summary>
        private bool _hasGuidance;

        // Calibration manager
        private ISphereCompensationManager _sphereCompensationManager;

        /// <summary>
        /// Diameter passed to start, reset and save calls; replaced by the known master diameter
        /// when LoadData finds one.
        /// </summary>
        private double _sphereDiameter;

        /// <summary>
        /// Absolute difference between computed and known diameter; only recomputed when a known
        /// master diameter is used.
        /// </summary>
        private double _sphereDiameterError;

        /// <summary>
        /// When true, the manager is told SphereDiameter is a known master value instead of an
        /// unknown one.
        /// </summary>
        private bool _useKnownMasterSphereDiameter;

        /// <summary>
        /// Backing field for HasAdapter, seeded from user settings; only takes effect when
        /// ShowAdapterOption is also true.
        /// </summary>
        private bool _hasAdapter;

        /// <summary>
        /// Set by the manager's adapter event and cleared whenever calibration configuration is
        /// restarted.
        /// </summary>
        private bool _isOnProbeAdapterPhase;

        /// <summary>
        /// Set in LoadData from the device model and probe type; gates the adapter choice.
        /// </summary>
        private bool _showAdapterOption;
        public SphereCalibrationViewModel(
            IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService,
            IDeviceManager deviceManager,
            IProbesManager probesManager,
            ISphereCompensationManager sphereCompensationManager,
            IValidationManager validationManager)
            : base(promptManager, busyIndicatorService, deviceManager, probesManager)
        {
            // The services are stored in the fields that the commands and event handlers use
            // later.
            _validationManager = validationManager;
            // Each log entry carries the concrete view model type as its context.
            _logger = Log.ForContext(GetType());
            Title = Resources.SphereCalibrationTitle;
            // Each item's Id matches the step index used by MoveToStep: 0 overview, 1 point
            // capture, 2 result. IsOnCalibrationSteps relies on the count, so any added middle
            // phase also counts as a calibration step.
            CalibrationSteps = new ObservableCollection<ProcessPhaseItemViewModel>
            {
                new ProcessPhaseItemViewModel
                {
                    Id = 0,
                    IsSelected = true,
                    Description = Resources.CalibrationOverviewPhase
                },
                new ProcessPhaseItemViewModel
                {
                    Id = 1,
                    Description = Resources.CalibrationPhase
                },
                new ProcessPhaseItemViewModel
                {
                    Id = 2,
                    Description = Resources.CalibrationResultPhase
                }
            };

            // Each command wraps an async method; the methods catch their own errors and show them
            // as prompts, except CancelAsync.
            StartCalibrationCommand = new RelayCommand(async () => await StartCalibrationAsync());
            DiscardLastPointCommand = new RelayCommand(async () => await DiscardLastPointAsync());
            RestartCalibrationCommand = new RelayCommand(async () => await RestartCalibrationAsync());
            ReturnToOverviewCommand = new RelayCommand(async () => await ReturnToOverviewAsync());
            SaveAndExitCommand = new RelayCommand(async () => await SaveAndExitAsync());
            CancelCommand = new RelayCommand(async () => await CancelAsync());

            // Guidance and adapter flags are read straight into the fields so the property
            // setters, which save settings, are not triggered here.
            _sphereCompensationManager = sphereCompensationManager;
            _hasGuidance = Settings.Default.GuidedSphereCompensation;
            _hasAdapter = Settings.Default.SphereCompensationWithAdapter;
            // Starting diameter in millimetres, used unless LoadData finds a known master diameter
            // or the user edits it.
            _sphereDiameter = 25.4;
        }
        #endregion

        #region Public Properties

        /// <summary>
        ///     Indicates if the sphere id guided or not
        /// </summary>
        public bool HasGuidance
        {
            get => _hasGuidance;
            set
            {
                // Equal values return early, so settings are written only on a real change.
                if (_hasGuidance == value)
                    return;

                _hasGuidance = value;
                // The choice is stored in user settings immediately, so the next calibration
                // starts with the same guidance mode.
                Settings.Default.GuidedSphereCompensation = _hasGuidance;
                Settings.Default.Save();
                NotifyOfPropertyChange(() => HasGuidance);
            }
        }

        /// <summary>
        ///     Check if the compensation is with probe adapter
        /// </summary>
        public bool HasAdapter
        {
            get => _hasAdapter;
            set
            {
                if (_hasAdapter == value)
                    return;

                _hasAdapter = value;
                // Persisted like HasGuidance; the saved value is reused by the constructor next
                // time even if the adapter option is then hidden.
                Settings.Default.SphereCompensationWithAdapter = _hasAdapter;
                Settings.Default.Save();
                NotifyOfPropertyChange(() => HasAdapter);
            }
        }

        /// <summary>
        ///     Decides if is possible to show adapter option at the beginning of compensation
        /// </summary>
        public bool ShowAdapterOption
        {
            get => _showAdapterOption;
            set
            {
                if (_showAdapterOption == value)
                    return;

                _showAdapterOption = value;
                NotifyOfPropertyChange(() => ShowAdapterOption);
            }
        }

        /// <summary>
        ///     Received number of AXIS from device
        /// </summary>
        public int DeviceNumberOfAxis
        {
            get => _deviceNumberOfAxis;
            set
            {
                // Skipping equal values avoids redundant change notifications from repeated
                // LoadData calls.
                if (value == _deviceNumberOfAxis)
                    return;

                _deviceNumberOfAxis = value;
                NotifyOfPropertyChange(() => DeviceNumberOfAxis);
            }
        }

        /// <summary>
        ///     Defines if this compensation will run using a known master sphere diameter or not.
        /// </summary>
        public bool UseKnownMasterSphereDiameter
        {
            get => _useKnownMasterSphereDiameter;
            set
            {
                // Uses Equals so the comparison is exact; a changed value raises a notification
                // for the diameter-related bindings.
                if (value.Equals(_useKnownMasterSphereDiameter))
                    return;
                _useKnownMasterSphereDiameter = value;
                NotifyOfPropertyChange(() => UseKnownMasterSphereDiameter);
            }
        }

        /// <summary>
        ///     Sphere diameter measured in mm
        /// </summary>
        public double SphereDiameter
        {
            get => _sphereDiameter;
            set
            {
                // Exact comparison; any different value, however small, is stored and notified.
                if (value.Equals(_sphereDiameter))
                    return;
                _sphereDiameter = value;
                NotifyOfPropertyChange(() => SphereDiameter);
            }
        }

        /// <summary>
        ///     Sphere diameter error based on the master diameter set
        /// </summary>
        public double SphereDiameterError
        {
            get => _sphereDiameterError;
            set
            {
                // Only set from SphereCalibrationResult, and only when a known master diameter is
                // in use.
                if (value.Equals(_sphereDiameterError))
                    return;
                _sphereDiameterError = value;
                NotifyOfPropertyChange(() => SphereDiameterError);
            }
        }

        /// <summary>
        ///     Represents the current state of compensation calculation
        /// </summary>
        public SphereCompensationState CompensationState
        {
            get => _compensationState;
            set
            {
                // No equality check: every manager update raises a notification, even if the same
                // object is passed again.
                _compensationState = value;
                NotifyOfPropertyChange(() => CompensationState);
            }
        }

        /// <summary>
        ///     Represents the current state of the arm/mouse during compensation
        /// </summary>
        public IGarroDexUpdate DeviceInfoUpdate
        {
            get => _deviceInfoUpdate;
            set
            {
                // Set only after a device update produced a non-null validation, so it lags
                // updates that were skipped.
                _deviceInfoUpdate = value;
                NotifyOfPropertyChange(() => DeviceInfoUpdate);
            }
        }

        /// <summary>
        ///     Represents the current state of the angles during compensation
        ///     Change is triggered when the current point is different than current compensation state points
        ///     when a new probe seat is changed or when and arm move event is triggered (between pressing and releasing button)
        /// </summary>
        public ISphereCompensationValidation AnglesValidation
        {
            get => _anglesValidation;
            set
            {
                // Always notifies, so the angle graphs redraw on every accepted device update.
                _anglesValidation = value;
                NotifyOfPropertyChange(() => AnglesValidation);
            }
        }

        /// <summary>
        ///     Represents the current compensation result of spherical compensation
        /// </summary>
        public double CompensationSphereDiameter
        {
            get => _compensationSphereDiameter;
            set
            {
                // Exact comparison; RestartCalibrationConfigurations sets it back to 0.
                if (value.Equals(_compensationSphereDiameter))
                    return;
                _compensationSphereDiameter = value;
                NotifyOfPropertyChange(() => CompensationSphereDiameter);
            }
        }

        /// <summary>
        ///     Indicates if current step is in sphere compensation step (excluding overview and results phases)
        /// </summary>
        public bool IsOnCalibrationSteps
        {
            // With the three configured phases this is true only at step 1. It is computed, so
            // StepChanged raises its notification by hand.
            get => CurrentStep > 0 && CurrentStep < CalibrationSteps.Count - 1;
        }

        /// <summary>
        ///     Decides if message to put the adapter will appear or not
        /// </summary>
        public bool IsOnProbeAdapterPhase
        {
            get => _isOnProbeAdapterPhase;
            private set
            {
                // Private setter: only the adapter event handler and
                // RestartCalibrationConfigurations change it.
                _isOnProbeAdapterPhase = value;
                NotifyOfPropertyChange(() => IsOnProbeAdapterPhase);
            }
        }

        /// <summary>
        /// Full result from the manager's result event; null until a result arrives or after a
        /// restart.
        /// </summary>
        public IProbeCompensation CompensationResult
        {
            get => _compensationResult;
            set
            {
                _compensationResult = value;
                NotifyOfPropertyChange(() => CompensationResult);
            }
        }

        /// <summary>
        ///     Indicates if current seat is top probe, this information is get after OnSphereCompensationProbeAdapterUpdate
        /// </summary>
        public bool IsProbeTopSeat => ProbeModel.Seat == ProbeSeat.Top;
        #endregion
        #region Commands

        /// <summary>
        ///     Starts the compensation
        /// </summary>
        public RelayCommand StartCalibrationCommand { get; set; }

        /// <summary>
        ///     Discart the current point
        /// </summary>
        public RelayCommand DiscardLastPointCommand { get; set; }

        /// <summary>
        ///     Starts the compensation from beginning, without leaving the compensation
        /// </summary>
        public RelayCommand RestartCalibrationCommand { get; set; }

        /// <summary>
        ///     Cancels compensation, but don't leaves the step
        /// </summary>
        public RelayCommand ReturnToOverviewCommand { get; set; }

        /// <summary>
        ///     Saves the compensation
        /// </summary>
        public RelayCommand SaveAndExitCommand { get; set; }

        /// <summary>
        /// Bound to CancelAsync, which restores arm-as-mouse and closes the view.
        /// </summary>
        public RelayCommand CancelCommand { get; set; }

        #endregion

        #region IHelpContext implementation

        public string HelpTopic
        {
            get
            {
                // A seven-encoder device gets the seven-axis topic; any other count, including 0
                // before LoadData runs, gets the six-axis topic.
                if (DeviceNumberOfAxis == 7)
                {
                    return "SphereCompensationSevenAxis";
                }
                return "SphereCompensationSixAxis";
            }
        }

        #endregion
        
        /// <summary>
        ///     LoadData
        /// </summary>
        public override async Task LoadData(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {
            // The busy indicator stays up for the whole load and is hidden in finally on every
            // path, including the early return.
            BusyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Load SphereCalibration");
                // The device is selected only on request; the validation below runs either way.
                if (tryToConnectToDevice)
                {
                    await DeviceManager.SelectDevice(deviceSerialNumber);
                }

                // Any exception from these device and probe calls is shown as an error prompt by
                // the catch below.
                DeviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

                // Accuracy specification for the device, kept in the base class for evaluating
                // results.
                AccuracySpec = await DeviceManager.GetProbeAccuracy(deviceSerialNumber, false);

                DeviceSerialNumber = deviceSerialNumber;
                // Notifies through the property setter, which also changes HelpTopic's choice.
                DeviceNumberOfAxis = DeviceManager.DeviceNumberOfEncoders;

                // Clears any earlier result before the probe is loaded, so a reopened view starts
                // clean.
                RestartCalibrationConfigurations();

                // Check required data
                ProbeModel = await ProbesManager.GetActiveProbe();
                
                // A ProSeven device with a tip tool probe counts as a probe with a changeable
                // seat, which allows the adapter option.
                var hardProbeWithChangeableSeat = 
                    DeviceManager.DeviceType == GarroDexModel.ProSeven && 
                    ProbeModel.Type == Interfaces.ProbeType.TipToolProbe;
                
                // Either a changeable-seat hard probe or a customizable probe shows the adapter
                // option; otherwise CanEnableAdapter always returns false.
                ShowAdapterOption = hardProbeWithChangeableSeat || ProbeModel.IsCustomizableIProbe;

                // Without an active probe the load stops here: CanStartCompensation is not set and
                // no event handlers are attached.
                if (!ProbeModel.IsProbeActive)
                {
                    _logger.Error("No hard probe is active.");
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_Compensation_ErrorNoHardProbeActive,
                        PromptCategory.Error, PromptInputType.Ok, true));
                    return;
                }

                // Set the known sphere diameter if available
                double? knownSphereDiameter = await _sphereCompensationManager.GetKnownMasterSphereDiameter(deviceSerialNumber);
                // With no known diameter, UseKnownMasterSphereDiameter and SphereDiameter keep
                // their current values.
                if (knownSphereDiameter != null)
                {
                    UseKnownMasterSphereDiameter = true;
                    SphereDiameter = knownSphereDiameter.Value;
                }

                // Start is allowed only after the device, the probe and the diameter setup all
                // succeeded.
                CanStartCompensation = true;
                // Subscriptions made here are removed in Dispose through
                // RemoveHandlersForCompensationEvents.
                AttachHandlersForCompensationEvents();
            }
            catch (Exception ex)
            {
                // Failures from any step above end up here as a single error prompt; the handlers
                // stay detached if the failure came before them.
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error, PromptInputType.Ok, true));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        ///     Called when leaving step, if step is not first one cancel compensation and asks for confirmation to quit
        /// </summary>
        public override async void CanClose(Action<bool> callBackHandler)
        {
            // On the overview step there is no running capture, so the base decision is used
            // unchanged.
            if (IsOnStartStep)
            {
                // If it's on first step, can close
                base.CanClose(callBackHandler);
            }
            else
            {
                // Starts as true so only an exception from the cancel call leads to the warning
                // prompt.
                bool wasCancelCompensationSuccessful = true;
                
                BusyIndicatorService.ShowBusyIndicator();
                try
                {
                    // Pausing cancel; any exception is swallowed and only recorded in the flag.
                    await _sphereCompensationManager.CancelCompensation(DeviceSerialNumber, pausing: true);
                }
                catch
                {
                    wasCancelCompensationSuccessful = false;
                }
                finally
                {
                    BusyIndicatorService.HideBusyIndicator();
                }

                // Defaults to Yes so a successful cancel closes without asking.
                PromptResult promptResult = PromptResult.Yes;
                if (!wasCancelCompensationSuccessful)
                {
                    // if cancelling was not successful, warn user
                    _logger.Error("An error occurred while canceling compensation.");

                    // After a failed cancel the user decides; Yes still allows closing, No keeps
                    // the view open.
                    promptResult = await PromptManager.ShowPromptAsync(new Prompt(
                        Resources.MessageBox_Compensation_ErrorOnCancel,
                        PromptCategory.Error, PromptInputType.YesNo, true));
                }

                // The callback reports the decision to the closing logic; it is called exactly
                // once on this branch.
                if (promptResult == PromptResult.Yes)
                {
                    callBackHandler(true);
                }
                else
                {
                    callBackHandler(false);
                }
            }
        }

        #region Override

        /// <summary>
        ///     OnActivate
        /// </summary>
        protected override void OnActivate()
        {
            // Arm buttons are active only while this view is active; OnDeactivate turns them off
            // again.
            base.OnActivate();
            ArmButtonsBehavior.Enable();
        }

        /// <summary>
        ///     OnDeactivate
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            ArmButtonsBehavior.Disable();
        }

        /// <summary>
        /// Raised by DeviceManager for press-and-hold on arm buttons; only the red button is
        /// handled.
        /// </summary>
        private void HandleDeviceButtonPressAndHold(object sender, ArmButtonEventArgs armButtonEventArgs)
        {
            // Ignore event if the busy indicator is visible or the view is not active
            if (BusyIndicatorService.IsBusyIndicatorVisible || !IsActive)
            {
                // Ignores presses while an operation is running or while another view is active.
                return;
            }

            // A red press-and-hold discards the last point, either during capture or on the result
            // step once a result has arrived.
            if (armButtonEventArgs.Button == ArmButtonType.Red)
            {
                if (IsOnCalibrationSteps)
                {
                    // Discarding during capture stays on step 1; see DiscardLastPointAsync.
                    DiscardLastPointCommand.Execute(null);
                }
                else if (IsOnResultStep && IsCompensationResultCalculated)
                {
                    // On the result step this discard returns to step 1 and so reopens point
                    // capture.
                    DiscardLastPointCommand.Execute(null);
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        ///     Start compensation
        /// </summary>
        public async Task StartCalibrationAsync()
        {
            // Validation failures are logged and prompted, and nothing is sent to the device.
            if (!_validationManager.IsViewModelValid(this))
            {
                _logger.Error("Unable to start compensation because of invalid fields.");
                PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_Compensation_ErrorOnStartInvalidFields, PromptCategory.Error));
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Block device buttons
                ArmButtonsBehavior.Disable();
                // Turn mouse off
                await DisableArmAsMouseAsync();

                // The adapter is requested only if the option was shown and the user turned it on.
                bool withAdapter = CanEnableAdapter();

                // The manager starts capture with the diameter mode, guidance and adapter choices.
                // Moving to step 1 afterwards makes StepChanged reset earlier results.
                await _sphereCompensationManager.StartCompensation(DeviceSerialNumber, UseKnownMasterSphereDiameter,
                    SphereDiameter, HasGuidance, withAdapter);

                // Change the state to sphere compensation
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

        /// <summary>
        ///     Restart compensation
        /// </summary>
        public async Task RestartCalibrationAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Block device buttons
                ArmButtonsBehavior.Disable();
                // Turn mouse off
                await DisableArmAsMouseAsync();

                bool withAdapter = CanEnableAdapter();

                // Same arguments as a start, but through the manager's reset call, so the current
                // session restarts without leaving the view.
                await _sphereCompensationManager.ResetCompensation(DeviceSerialNumber, UseKnownMasterSphereDiameter,
                    SphereDiameter, HasGuidance, withAdapter);

                // Change the state to sphere compensation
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

        /// <summary>
        ///     Save compensation and ends compensation
        /// </summary>
        public async Task SaveAndExitAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Saves with the same diameter mode and value used to start.
                await _sphereCompensationManager.SaveCompensation(DeviceSerialNumber, UseKnownMasterSphereDiameter, SphereDiameter);
                // The saved flag and the return to the overview are set before the view closes.
                CompensationSaved = true;
                MoveToStep(0);
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                // On failure the view stays open; finally still hides the indicator and Close
                // below is skipped.
                return;
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
            // Reached only after a successful save, once the busy indicator is hidden.
            Close();
        }

        /// <summary>
        ///     Return to first step of compensation and cancel compensation with cancellation as false, keeping compensation
        ///     points
        /// </summary>
        public async Task ReturnToOverviewAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Restore mouse
                await RestoreArmAsMouseAsync();
                // Enable device buttons
                ArmButtonsBehavior.Enable();
                // The arm is restored and buttons re-enabled before the pausing cancel, which runs
                // before moving back to step 0.
                await _sphereCompensationManager.CancelCompensation(DeviceSerialNumber, pausing: true);
                // Change the state to overview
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
        ///     Cancel compensation and close view
        /// </summary>
        public async Task CancelAsync()
        {
            // Gives the arm back its mouse role before the view closes.
            await RestoreArmAsMouseAsync();
            Close();
        }

        /// <summary>
        ///     Discard the last point captured and moves to step 1
        /// </summary>
        public async Task DiscardLastPointAsync()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // Removes the most recent captured point on the device side first.
                await _sphereCompensationManager.DiscardLastPoint(DeviceSerialNumber);
                // On the result step, buttons are locked and the mouse is turned off again, then
                // capture resumes. Moving to step 1 clears the previous result through
                // StepChanged.
                if (IsOnResultStep)
                {
                    // Lock device buttons
                    ArmButtonsBehavior.Disable();
                    // Turn mouse off
                    await DisableArmAsMouseAsync();
                    // Change the state to sphere compensation
                    MoveToStep(1);
                }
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

        #endregion

        #region Handlers

        private void AttachHandlersForCompensationEvents()
        {
            // Manager events that report state, errors, adapter prompts, completion and results of
            // a capture session.
            _sphereCompensationManager.SphereCompensationDataUpdated += SphereCalibrationStateUpdated;
            _sphereCompensationManager.SphereCompensationErrorMessage += SphereCalibrationErrorMsg;
            _sphereCompensationManager.SphereCompensationProbeAdapterUpdate += OnSphereCompensationProbeAdapterUpdate;
            _sphereCompensationManager.SphereCompensationCompleted += SphereCalibrationCompleted;
            _sphereCompensationManager.SphereCompensationResult += SphereCalibrationResult;

            // Device events: periodic updates drive point validation, and button holds drive
            // discarding.
            DeviceManager.GarroDexUpdate += OnDeviceInfoUpdate;
            DeviceManager.DeviceButtonPressAndHold += HandleDeviceButtonPressAndHold;
        }

        private void RemoveHandlersForCompensationEvents()
        {
            // Mirrors AttachHandlersForCompensationEvents exactly, so every subscription made
            // there is removed.
            _sphereCompensationManager.SphereCompensationDataUpdated -= SphereCalibrationStateUpdated;
            _sphereCompensationManager.SphereCompensationErrorMessage -= SphereCalibrationErrorMsg;
            _sphereCompensationManager.SphereCompensationProbeAdapterUpdate -= OnSphereCompensationProbeAdapterUpdate;
            _sphereCompensationManager.SphereCompensationCompleted -= SphereCalibrationCompleted;
            _sphereCompensationManager.SphereCompensationResult -= SphereCalibrationResult;

            DeviceManager.GarroDexUpdate -= OnDeviceInfoUpdate;
            DeviceManager.DeviceButtonPressAndHold -= HandleDeviceButtonPressAndHold;
        }

        /// <summary>
        /// Runs after each step change. Entering step 1 from start, reset or discard always clears
        /// the previous result and adapter state.
        /// </summary>
        protected override void StepChanged(int previousStep)
        {
            base.StepChanged(previousStep);
            // IsOnCalibrationSteps is derived from CurrentStep and has no setter, so its
            // notification is raised here.
            NotifyOfPropertyChange(() => IsOnCalibrationSteps);
            if (CurrentStep == 1)
            {
                RestartCalibrationConfigurations();
            }
        }

        /// <summary>
        /// Async void event handler. Each device update is validated against the current state and
        /// probe seat, then shown.
        /// </summary>
        private async void OnDeviceInfoUpdate(object sender, EventArgs<IGarroDexUpdate> e)
        {
            // Check if it's disposed to ignore because this call happens 10 times per second
            if (!Disposed)
            {
                // The manager returns null when there is nothing new to show, and that update is
                // dropped.
                var newAnglesValidation =
                    await _sphereCompensationManager.ValidatePoint(DeviceSerialNumber, CompensationState, e.Parameter,
                        ProbeModel.Seat);

                // If there is nothing to do, return
                if (newAnglesValidation == null)
                    return;
                
                // Normalize graph's angles with reference to the compensation state
                RescaleAngles(newAnglesValidation);
                
                // The validation is rescaled in place before it is published, so bindings only
                // ever see rescaled values.
                AnglesValidation = newAnglesValidation;

                // The raw device update is published only together with an accepted validation.
                DeviceInfoUpdate = e.Parameter;
            }
        }

        private void SphereCalibrationErrorMsg(object sender, ErrorMsgEventArgs e)
        {
            // The manager's error id is shown until the next state update clears it.
            ErrorMessageId = e.ErrorId;
        }

        private void SphereCalibrationStateUpdated(object sender, EventArgs<SphereCompensationState> e)
        {
            // A new state means the previous error no longer applies, so the message is reset to
            // None.
            ErrorMessageId = ProbeCompensationMessage.None;
            CompensationState = e.Parameter;
        }

        private void OnSphereCompensationProbeAdapterUpdate(object sender, System.EventArgs eventArgs)
        {
            // Stays true until RestartCalibrationConfigurations clears it at the next step-1
            // entry.
            IsOnProbeAdapterPhase = true;
        }

        private async void SphereCalibrationCompleted(object sender, System.EventArgs e)
        {
            // Follow-up actions happen only if the move to the next step succeeds; from step 1
            // that is the result step.
            if (MoveToNextStep())
            {
                // Local completion time, stored with the Evaluating status until the result event
                // replaces the status.
                CompensationCompletedDateTime = DateTime.Now;
                CompensationStatus = CompensationStatus.Evaluating;
                // Mouse and buttons come back so the user can act on the result step.
                await RestoreArmAsMouseAsync();
                // Enable device buttons
                ArmButtonsBehavior.Enable();
            }
        }

        private void SphereCalibrationResult(object sender, SphereCompensationResultEventArgs e)
        {
            // Result values are stored before the status switch so prompts and bindings see the
            // same data.
            CompensationResult = e.CompensationResult;
            CompensationStatus = e.CompensationStatus;
            CompensationSphereDiameter = e.CompensationSphereDiameter;
            if (UseKnownMasterSphereDiameter)
            {
                // Example: computed 25.43 against known 25.40 gives an error of 0.03; the sign is
                // dropped.
                SphereDiameterError = Math.Abs(e.CompensationSphereDiameter - SphereDiameter);
            }

            
            // Only Success, Failed and Invalid show a prompt; any other status shows nothing.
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

            // Set last. It also enables the red-button discard on the result step.
            IsCompensationResultCalculated = true;
        }

        #endregion

        /// <summary>
        ///     Clears Sphere Calibration data to start new compensation
        /// </summary>
        protected override void RestartCalibrationConfigurations()
        {
            // Base state is cleared first, then the sphere-specific result and adapter phase.
            base.RestartCalibrationConfigurations();
            CompensationResult = null;
            CompensationSphereDiameter = 0;
            IsOnProbeAdapterPhase = false;
        }

        /// <summary>
        ///     Rescale angles graph values to keep pointer in the middle after target tolerance is reached
        /// </summary>
        /// <param name="newAngles"></param>
        private void RescaleAngles(ISphereCompensationValidation newAngles)
        {
            /*Example for scale calculations
            *                                         {1 + (angle - error)/(maxProbeAngle - error)  if angle > error}
            * Angle graph value = {within compensation state tolerance
            *                                         {angle/error                                    otherwise
            */
            if (newAngles.AngleGraphValue > CompensationState.ConeOpeningAngleError)
            {
                // Above tolerance the value is mapped past 1. Example: error 2, max angle 10,
                // value 6 gives 1 + 4/8 = 1.5, and the maximum angle gives 2.
                newAngles.AngleGraphValue = 1 + (newAngles.AngleGraphValue - CompensationState.ConeOpeningAngleError) / (CompensationState.AbsMaxProbeDirectionAngle - CompensationState.ConeOpeningAngleError);
            }
            else
            {
                // Within tolerance the value is divided by the error, so error 2 and value 1 give
                // 0.5, and the tolerance edge gives 1.
                newAngles.AngleGraphValue /= CompensationState.ConeOpeningAngleError;
            }

            /*Example for scale calculations
            *                                               {1 + (angle - error)/(maxProbeAngle - error)  if angle > error}
            * Spin angle delta graph value = {within compensation state tolerance
            *                                               {angle/error                                    otherwise
            */
            if (newAngles.SpinAngleDeltaGraphValue > CompensationState.ProbeTwistAngleError)
            {
                // Same mapping for twist. Example: error 1, max twist 5, value 3 gives 1 + 2/4 =
                // 1.5.
                newAngles.SpinAngleDeltaGraphValue = 1 + (newAngles.SpinAngleDeltaGraphValue - CompensationState.ProbeTwistAngleError) / (CompensationState.AbsMaxProbeTwistAngle - CompensationState.ProbeTwistAngleError);
            }
            else
            {
                // Inside the twist tolerance the value falls between 0 and 1.
                newAngles.SpinAngleDeltaGraphValue /= CompensationState.ProbeTwistAngleError;
            }
        }

        /// <summary>
        ///     Conditions to enable the adapter
        /// </summary>
        /// <returns>True if panel option was shown and the user decided to use the adapter, false otherwise</returns>
        private bool CanEnableAdapter()
        {
            // A HasAdapter value saved in settings has no effect when the option is hidden for
            // this probe.
            return ShowAdapterOption && HasAdapter;
        }

        #region Disposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before the manager is disposed, so no further events reach
                // this view model.
                RemoveHandlersForCompensationEvents();

                // Commands are released so their closures no longer hold this instance.
                StartCalibrationCommand = null;
                DiscardLastPointCommand = null;
                RestartCalibrationCommand = null;
                ReturnToOverviewCommand = null;
                SaveAndExitCommand = null;
                CancelCommand = null;

                // The view model disposes the manager it received, then drops the reference.
                _sphereCompensationManager?.Dispose();
                _sphereCompensationManager = null;
            }

            // Base cleanup always runs, whether or not managed resources were released above.
            base.Dispose(disposing);
        }
        #endregion
    }
}
