/*
 * Wraps the SDK's sphere compensation object for one device. It exposes start, reset, save, cancel
 * or pause, point discard, known-sphere lookup and point validation as awaited calls, and
 * re-raises SDK events on the UI thread as presentation types. Start first turns the device's
 * update stream on, and save and, by default, cancel turn it off. Each toggle is a separate step
 * before the SDK compensation call, and a later step runs only if the earlier one reported
 * success. Every SDK call goes through AsyncTaskHelper with a 15000 ms limit. Command methods
 * throw a resource-message Exception on failure, while the lookup and validation methods return
 * null. Dispose detaches all four handlers and drops both references.
 */
using GarroDex.Presentation.DataModels.Probe.Calibration;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using GarroDex.Presentation.Core.Interfaces;
using Caliburn.Micro;
using GarroDex.Presentation.Properties;

[assembly: SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Requirement")]


namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Completion reaches subscribers two ways: the SDK's completed event becomes
    /// SphereCompensationResult, while one specific empty estimation update raises
    /// SphereCompensationCompleted.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SphereCompensationManager : ISphereCompensationManager, IDisposable
    {
        #region Fields

        private readonly ILogger _logger;
        /// <summary>
        /// Used for the per-call device check and, in start, save and cancel, for toggling the
        /// device's update stream through its Device property; Dispose sets it to null.
        /// </summary>
        private IDeviceManager _deviceManager;
        /// <summary>
        /// SDK compensation object bound at construction to the device manager's serial number; its
        /// four events are routed to the private handlers below.
        /// </summary>
        private GarroDex.Interfaces.ISphereCompensationManager _sphereCompensationImplementer;

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SphereCompensationManager"/> class.
        /// </summary>
        /// <param name="deviceManager">The device information used to create the compensation.</param>
        /// <exception cref="GarroDexNetLoadFailedException"></exception>
        public SphereCompensationManager(IDeviceManager deviceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _deviceManager = deviceManager;

            // Created from the serial number known now; the public methods pass their own
            // deviceSerialNumber argument to each SDK call.
            _sphereCompensationImplementer = garroDexInterfaceFactory.CreateISphereCompensationManager(_deviceManager.DeviceSerialNumber);
            // These four subscriptions are mirrored one for one by the removals in Dispose, so any
            // SDK event handled here needs a matching removal there.
            _sphereCompensationImplementer.SphereCompensationCompleted += OnGarroDexEventsSourceSphereCompensationCompleted;
            _sphereCompensationImplementer.SphereCompensationProbeAdapterUpdate += OnGarroDexEventsSourceSphereCompensationProbeAdapterUpdate;
            _sphereCompensationImplementer.SphereCompensationDataUpdate += OnGarroDexEventsSourceSphereCompensationDataUpdated;
            _sphereCompensationImplementer.SphereCompensationErrorMessage += OnGarroDexEventsSourceSphereCompensationErrorMessage;

            _logger = Log.ForContext<SphereCompensationManager>();
        }
        #endregion

        #region Events

        /// <summary>
        /// Event raised when the compensation is completed
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler SphereCompensationCompleted;

        /// <summary>
        /// Event raised when the adapterEnabled status is updated
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler SphereCompensationProbeAdapterUpdate;

        /// <summary>
        /// Event raised when the compensation is completed and returns the validation results
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler<SphereCompensationResultEventArgs> SphereCompensationResult;

        /// <summary>
        /// Event raised when the compensation state is updated
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler<Core.Interfaces.EventArgs<SphereCompensationState>> SphereCompensationDataUpdated;

        /// <summary>
        /// Event raised when an error message is received
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler<ErrorMsgEventArgs> SphereCompensationErrorMessage;
        #endregion

        #region Public Methods

        /// <inheritdoc/>
        public async Task StartCompensation(string deviceSerialNumber, bool useKnownSphere, double knownSphereDiameter, bool hasGuidance, bool enableAdapter)
        {
            // Runs the device manager's loaded-and-connected check before logging or any device
            // call; anything it throws propagates.
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information($"Start Sphere Compensation: UseKnownSphere={useKnownSphere} SphereDiameter={knownSphereDiameter}");
            bool operationResult = false;

            const int TIMEOUT_MS = 15000;
            // Step one turns device updates on. Its helper return value is not checked, so only
            // the callback result decides whether step two runs. If the callback never runs,
            // operationResult stays false and the SDK start is not attempted.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableGarroDexUpdates(true),
                result =>
                {
                    operationResult = result;
                }, TIMEOUT_MS);

            if (operationResult)
            {
                // Cleared so the outcome reflects the SDK start call alone. Without this, a start
                // whose callback never ran would keep the true from step one and pass.
                operationResult = false;
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _sphereCompensationImplementer.StartCompensation(deviceSerialNumber, useKnownSphere, knownSphereDiameter, hasGuidance, enableAdapter),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT_MS);
            }

            // Either step failing leads here, so both failures share the same start error message.
            if (!operationResult)
            {
                // Something went wrong while starting the compensation. Let application catch the error and to handle it.
                _logger.Error("An error occurred while starting compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnStart);
            }
        }

        /// <inheritdoc/>
        public async Task ResetCompensation(string deviceSerialNumber, bool useKnownSphere, double knownSphereDiameter, bool hasGuidance, bool enableAdapter)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information($"Reset Sphere Compensation: UseKnownSphere={useKnownSphere} SphereDiameter={knownSphereDiameter}");
            bool operationResult = false;

            const int TIMEOUT_MS = 15000;
            // Unlike start, reset does not touch device updates; it checks both the helper's
            // return value and the callback result.
            bool completed = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _sphereCompensationImplementer.ResetCompensation(deviceSerialNumber, useKnownSphere, knownSphereDiameter, hasGuidance, enableAdapter),
                result =>
                {
                    operationResult = result;
                }, TIMEOUT_MS);

            if (!operationResult || !completed)
            {
                _logger.Error("An error occurred while restarting compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnReset);
            }
        }

        /// <inheritdoc/>
        public async Task SaveCompensation(string deviceSerialNumber, bool useKnownSphere, double knownSphereDiameter)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information($"Save Sphere Compensation: UseKnownSphere={useKnownSphere} SphereDiameter={knownSphereDiameter}");
            bool operationResult = false;

            const int TIMEOUT_MS = 15000;
            // Save runs three steps in order: turn device updates off, confirm with
            // OkayCompensation, then store the known master sphere choice and diameter.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableGarroDexUpdates(false),
                result =>
                {
                    operationResult = result;
                }, TIMEOUT_MS);

            if (operationResult)
            {
                // Cleared so a missing callback from OkayCompensation counts as a failure instead
                // of reusing the true from the update step.
                operationResult = false;
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _sphereCompensationImplementer.OkayCompensation(deviceSerialNumber),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT_MS);

                if (operationResult)
                {
                    // This call passes no callback and its helper return value is discarded, so
                    // its outcome never changes operationResult and cannot make the save throw.
                    await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                                                                    _sphereCompensationImplementer.SetKnownMasterSphereData(deviceSerialNumber, useKnownSphere, knownSphereDiameter),
                                                                    null, TIMEOUT_MS);
                }
            }

            // Only a failure to turn updates off, or a failure of OkayCompensation, reaches here.
            if (!operationResult)
            {
                // Something went wrong while saving the compensation. Let application catch the error and to handle it.
                _logger.Error("An error occurred while saving compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnSave);
            }
        }

        /// <inheritdoc/>
        public async Task CancelCompensation(string deviceSerialNumber, bool disableGarroDexUpdates = true, bool pausing = false)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information(pausing ? "Pause Sphere Compensation" : "Cancel Sphere Compensation");
            // Starts true so that, when disableGarroDexUpdates is false, the skipped first step
            // does not count as a failure and the SDK cancel can still run.
            bool operationResult = true;

            const int TIMEOUT_MS = 15000;
            // With the default arguments, cancel disables updates and then cancels. With pausing
            // true, it stops after disabling updates. With disableGarroDexUpdates false and
            // pausing true, it makes no device call at all and returns normally.
            if (disableGarroDexUpdates)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableGarroDexUpdates(false),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT_MS);
            }

            // Pausing stops at the updates: the SDK cancel, which discards the points captured so
            // far, is not called and the compensation stays on the arm.
            if (operationResult && !pausing)
            {
                // Cleared so the result reflects only the SDK cancel call and not the earlier
                // update step.
                operationResult = false;
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _sphereCompensationImplementer.CancelCompensation(deviceSerialNumber),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT_MS);
            }

            if (!operationResult)
            {
                // Something went wrong while cancelling the compensation. Let application catch the error and to handle it.
                _logger.Error("An error occurred while canceling compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnCancel);
            }
        }

        /// <inheritdoc/>
        public async Task DiscardLastPoint(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Discard Last Point On Sphere Compensation");
            bool operationResult = false;

            const int TIMEOUT_MS = 15000;
            // Asks the SDK's GoBackAPoint to step back. Both the helper return and the callback
            // result must be true, or the discard resource message is thrown.
            bool completed = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _sphereCompensationImplementer.GoBackAPoint(deviceSerialNumber),
                result =>
                {
                    operationResult = result;
                }, TIMEOUT_MS);

            if (!operationResult || !completed)
            {
                _logger.Error("An error occurred while discarding the last point.");
                throw new Exception(Resources.CompensationManager_ErrorOnDiscardLastPoint);
            }
        }

        /// <inheritdoc/>
        public async Task<double?> GetKnownMasterSphereDiameter(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            // With these defaults, a helper failure and a disabled known sphere both end in null,
            // so callers cannot tell them apart.
            bool useKnownSphere = false;
            double knownSphereDiameter = 0;

            const int TIMEOUT_MS = 15000;
            // Both getters run inside one helper call, and the lambda always returns true, so only
            // the helper's own return and the enabled flag decide the result. Example: enabled
            // true with diameter 25.4 returns 25.4; enabled false returns null even if a diameter
            // is stored.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                                                                {
                                                                    useKnownSphere = _sphereCompensationImplementer.GetKnownMasterSphereEnabled(deviceSerialNumber);
                                                                    knownSphereDiameter = _sphereCompensationImplementer.GetKnownMasterSphereDiameter(deviceSerialNumber);
                                                                    return true;
                                                                }, null, TIMEOUT_MS) || !useKnownSphere)
            {
                return null;
            }

            return knownSphereDiameter;
        }

        /// <inheritdoc/>
        public async Task<GarroDex.Interfaces.ISphereCompensationValidation> ValidatePoint(string deviceSerialNumber, SphereCompensationState compensationState, GarroDex.Interfaces.IGarroDexUpdate pointToValidate, ProbeSeat probeSeat)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            // A missing state or point yields null rather than an exception; the device check
            // above still runs first and can throw.
            if (compensationState == null || pointToValidate == null)
            {
                return null;
            }

            const int TIMEOUT_MS = 15000;
            // Exactly 6 encoders selects six-axis validation, which uses only the point's A, B and
            // C angles. Any other count, including 7 or 0, falls through to the seven-axis paths.
            if (_deviceManager.DeviceNumberOfEncoders == 6)
            {
                GarroDex.Interfaces.ISphereCompensationValidation sixAxisPointValidation = null;
                // A helper that returns false and a null validation from the SDK both collapse to
                // null.
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _sphereCompensationImplementer.ValidatePoint6Axis(pointToValidate.A, pointToValidate.B, pointToValidate.C, compensationState.BaseEulerA, compensationState.BaseEulerB, compensationState.BaseEulerC, compensationState.CurrentSetEnum),
                                        result =>
                                        {
                                            sixAxisPointValidation = result;
                                        }, TIMEOUT_MS) || sixAxisPointValidation == null)
                {
                    return null;
                }

                return sixAxisPointValidation;
            }

            GarroDex.Interfaces.ISphereCompensationValidation sevenAxisPointValidation = null;

            // The top seat passes the point's X, Y and Z as well as its angles. Every other seat
            // instead passes the cone opening, probe twist and spacing angle errors from the
            // current state.
            if (probeSeat == ProbeSeat.Top)
            {
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _sphereCompensationImplementer.ValidatePoint7AxisTopSeat(pointToValidate.X, pointToValidate.Y, pointToValidate.Z, pointToValidate.A, pointToValidate.B, pointToValidate.C, compensationState.BaseEulerA, compensationState.BaseEulerB, compensationState.BaseEulerC, compensationState.CurrentSetEnum),
                                     result =>
                                     {
                                         sevenAxisPointValidation = result;
                                     }, TIMEOUT_MS) || sevenAxisPointValidation == null)
                {
                    return null;
                }
            }
            else
            {
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _sphereCompensationImplementer.ValidatePoint7Axis(pointToValidate.A, pointToValidate.B, pointToValidate.C, compensationState.BaseEulerA, compensationState.BaseEulerB, compensationState.BaseEulerC, compensationState.ConeOpeningAngleError, compensationState.ProbeTwistAngleError, compensationState.SpacingAngleError, compensationState.CurrentSetEnum),
                                        result =>
                                        {
                                            sevenAxisPointValidation = result;
                                        }, TIMEOUT_MS) || sevenAxisPointValidation == null)
                {
                    return null;
                }
            }

            return sevenAxisPointValidation;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Event triggered by the <see cref="_sphereCompensationImplementer" /> when the compensation reports an error.
        /// This will forward the error message so the presentation layer can show it.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="args">Event arguments.</param>
        private void OnGarroDexEventsSourceSphereCompensationErrorMessage(object sender, GarroDex.Interfaces.SphereCompensationErrorEventArgs args)
        {
            // The SDK error text passes through unchanged inside ErrorMsgEventArgs and is raised
            // on the UI thread.
            Execute.OnUIThread(() => SphereCompensationErrorMessage?.Invoke(this, new ErrorMsgEventArgs(args.Error)));
        }

        /// <summary>
        /// Event triggered by the <see cref="_sphereCompensationImplementer" /> when the compensation data is updated. 
        /// This will translate the data to a <see cref="SphereCompensationState"/> so the presentation layer can show the compensation status.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="args">Event arguments.</param>
        private void OnGarroDexEventsSourceSphereCompensationDataUpdated(object sender, GarroDex.Interfaces.SphereCompensationDataUpdateEventArgs args)
        {
            // All three conditions must hold. An Estimation update with a nonzero index or count
            // is a normal progress update and goes to the mapping below.
            if (args.CurrentSet == GarroDex.Interfaces.CompensationSet.Estimation && args.MeasurePointIndex == 0 && args.MeasurePointCount == 0)
            {
                // This will happen only when the user attempts to save the sphere compensation.
                // The event is to inform that data updates are disabled.
                Execute.OnUIThread(() => SphereCompensationCompleted?.Invoke(this, EventArgs.Empty));
            }
            else
            {
                // Collapses SDK compensation sets into a step number from 1 to 4. Estimation and
                // both granular sets give 1, Set1 and Set1A give 2, Set2 and Set2B give 3, both
                // verification sets give 4, and any other set gives 0. Example: Set1A becomes 2.
                int currentSet = args.CurrentSet switch
                {
                    GarroDex.Interfaces.CompensationSet.Estimation or GarroDex.Interfaces.CompensationSet.CaratGranular or GarroDex.Interfaces.CompensationSet.CaratGranular1 => 1,
                    GarroDex.Interfaces.CompensationSet.Set1 or GarroDex.Interfaces.CompensationSet.Set1A => 2,
                    GarroDex.Interfaces.CompensationSet.Set2 or GarroDex.Interfaces.CompensationSet.Set2B => 3,
                    GarroDex.Interfaces.CompensationSet.Verification or GarroDex.Interfaces.CompensationSet.Verification2 => 4,
                    _ => 0
                };

                // The raw SDK set is passed alongside the step number. ValidatePoint later reads
                // CurrentSetEnum, the base Euler angles and the angle errors from this state when
                // calling the SDK.
                Execute.OnUIThread(() => SphereCompensationDataUpdated?.Invoke(this, new Core.Interfaces.EventArgs<SphereCompensationState>(
                        new SphereCompensationState(currentSet, args.CurrentSet, args.MeasurePointCount, args.MeasurePointIndex, args.TotalPointCount,
                                                    args.BaseEulerA, args.BaseEulerB, args.BaseEulerC,
                                                    args.ConeOpeningAngleError, args.ProbeTwistAngleError, args.SpacingAngleError,
                                                    args.AbsMaxProbeTwistAngle, args.AbsMaxProbeDirectionAngle))));
            }
        }

        /// <summary>
        /// Event triggered by the <see cref="_sphereCompensationImplementer" /> when the compensation is completed.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="args">Event arguments.</param>
        private void OnGarroDexEventsSourceSphereCompensationCompleted(object sender, GarroDex.Interfaces.SphereCompensationCompleteEventArgs args)
        {
            // Status has three outcomes. Invalid applies whenever the SDK reports no valid
            // solution, whatever the result says; otherwise the result's IsCompensated picks
            // Compensated or NotCompensated.
            CompensationStatus compensationStatus = args.IsValidSolution ?
                                                    args.CompensationResult.IsCompensated ? CompensationStatus.Compensated : CompensationStatus.NotCompensated
                                                    : CompensationStatus.Invalid;

            // The SDK reports a radius but the event carries a diameter, so the radius is doubled:
            // 12.7 gives 25.4.
            Execute.OnUIThread(() => SphereCompensationResult?.Invoke(this, new SphereCompensationResultEventArgs(compensationStatus, args.CompensationResult, args.SphereRadius * 2)));
        }

        /// <summary>
        /// Event triggered by the <see cref="_sphereCompensationImplementer" /> when the probe adapter state is updated.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="args">Event arguments.</param>
        private void OnGarroDexEventsSourceSphereCompensationProbeAdapterUpdate(object sender, GarroDex.Interfaces.SphereCompensationProbeAdapterUpdateEventArgs args)
        {
            // The SDK adapter update arguments are dropped; subscribers get a bare signal with no
            // adapter state.
            Execute.OnUIThread(() => SphereCompensationProbeAdapterUpdate?.Invoke(this, EventArgs.Empty));
        }
        #endregion

        #region Disposable Methods

        /// <summary>
        /// Set by the first Dispose call, so the handlers are detached only once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Releases all resources used by this <see cref="SphereCompensationManager"/> instance.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            // Handlers are detached before the field is set to null. After this, the public
            // methods dereference null fields, so the instance must not be used again.
            _sphereCompensationImplementer.SphereCompensationCompleted -= OnGarroDexEventsSourceSphereCompensationCompleted;
            _sphereCompensationImplementer.SphereCompensationProbeAdapterUpdate -= OnGarroDexEventsSourceSphereCompensationProbeAdapterUpdate;
            _sphereCompensationImplementer.SphereCompensationDataUpdate -= OnGarroDexEventsSourceSphereCompensationDataUpdated;
            _sphereCompensationImplementer.SphereCompensationErrorMessage -= OnGarroDexEventsSourceSphereCompensationErrorMessage;
            _deviceManager = null;
            _sphereCompensationImplementer = null;
        }
        #endregion
    }

    /// <summary>
    /// Provides data for the Compensation result event.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    /// <seealso cref="CompensationResultEventArgs"/>
    public class SphereCompensationResultEventArgs : CompensationResultEventArgs
    {
        #region Public Properties
        /// <summary>
        /// Gets the compensation sphere diameter.
        /// </summary>
        /// <value>
        /// The compensation sphere diameter.
        /// </value>
        public double CompensationSphereDiameter { get; private set; }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SphereCompensationResultEventArgs" /> class.
        /// </summary>        
        /// <param name="compensationStatus">The compensation status.</param>
        /// <param name="compensationResult">The compensation results provided from the SDK.</param>
        /// <param name="compensationSphereDiameter">The compensation sphere horizontal diameter.</param>
        public SphereCompensationResultEventArgs(CompensationStatus compensationStatus, GarroDex.Interfaces.IProbeCompensation compensationResult, double compensationSphereDiameter) : base(compensationStatus, compensationResult)
        {
            // Stores the diameter as given; the manager passes twice the SDK sphere radius.
            CompensationSphereDiameter = compensationSphereDiameter;
        }
        #endregion
    }
}
