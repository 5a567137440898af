/*
 * Wraps an SDK-level SPAT object created for the device's serial number. Its start and cancel
 * calls become awaited operations that throw on failure, and its four events are re-raised on the
 * UI thread as presentation types. The constructor subscribes the private handlers once. Each
 * public method first runs the device manager's loaded-and-connected check, then runs one SDK call
 * through AsyncTaskHelper with a 15000 ms limit. A call succeeds only when the helper returns true
 * and its callback has set the captured result to true. Dispose sets a flag and drops both
 * references, so no public method may run after it.
 */
using GarroDex.Presentation.DataModels.Probe.Calibration;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Caliburn.Micro;
using Serilog;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Core.Interfaces;

[assembly: SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~M:GarroDex.Presentation.Services.SpatManager.ResetTest(System.String)~System.Threading.Tasks.Task")]
[assembly: SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~P:GarroDex.Presentation.Services.SpatManager.SpatCompleted")]
[assembly: SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~P:GarroDex.Presentation.Services.SpatManager.SpatErrorMessage")]
[assembly: SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~P:GarroDex.Presentation.Services.SpatManager.SpatResults")]
[assembly: SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~P:GarroDex.Presentation.Services.SpatManager.SpatUpdate")]
namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// The naming-style suppressions here and at assembly level only silence analyzer warnings for
    /// the listed members; they change no behaviour.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~P:GarroDex.Presentation.Services.SpatManager.SpatCompleted")]
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~M:GarroDex.Presentation.Services.SpatManager.CancelTest(System.String)~System.Threading.Tasks.Task")]
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~M:GarroDex.Presentation.Services.SpatManager.ResetTest(System.String)~System.Threading.Tasks.Task")]
    public class SpatManager : ISpatManager, IDisposable
    {
        #region Fields

        /// <summary>
        /// Serilog logger bound to this type as source context; it writes one information line per
        /// public call and an error line before each throw.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Gives the serial number used to create the SDK object and checks device state before
        /// every public call; Dispose sets it to null.
        /// </summary>
        private IDeviceManager _deviceManager;
        /// <summary>
        /// SDK object that does the SPAT work; the private handlers below forward its events. It is
        /// not readonly because Dispose clears it.
        /// </summary>
        private GarroDex.Interfaces.ISpatManager _spatManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SpatManager"/> class.
        /// </summary>        
        /// <exception cref="GarroDexNetLoadFailedException"></exception>
        public SpatManager(IDeviceManager deviceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _deviceManager = deviceManager;

            // The SDK object is bound to the serial number known at construction, while each
            // public method passes its own deviceSerialNumber argument to the SDK calls.
            _spatManager = garroDexInterfaceFactory.CreateISpatManager(_deviceManager.DeviceSerialNumber);
            // All four handlers are attached here, before any public method can run, so events
            // raised after the first SDK call reach subscribers of this wrapper.
            _spatManager.SpatCompleted += OnSpatManagerSpatCompleted;
            _spatManager.SpatErrorMessage += OnSpatManagerSpatErrorMessage;
            _spatManager.SpatResults += OnSpatManagerSpatResults;
            _spatManager.SpatUpdate += OnSpatManagerSpatUpdate;

            _logger = Log.ForContext<SpatManager>();
        }

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the spat is completed
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler SpatCompleted;

        /// <summary>
        /// Event raised when an error message is received
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler<ErrorMsgEventArgs> SpatErrorMessage;

        /// <summary>
        /// Event raised when the spat results are sent by the SDK
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler<Core.Interfaces.EventArgs<SpatResult>> SpatResults;

        /// <summary>
        /// Event raised when the compensation state is updated
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler<ArmCompensationStateChangedEventArgs> SpatUpdate;
        #endregion

        #region Public Methods

        /// <inheritdoc/>
        public async Task StartTest(string deviceSerialNumber)
        {
            // Runs the device manager's loaded-and-connected check first; anything it throws
            // propagates before logging or any SDK call.
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Start SPAT");

            // Stays false unless the helper's callback runs with true, so a callback that never
            // runs counts as a failure.
            bool operationResult = false;
            // The helper takes the limit in milliseconds, so 15000 is 15 seconds.
            const int TIMEOUT = 15000;
            // Both conditions count. If the helper returns false, the callback result is ignored.
            // If the helper returns true but StartSpat reported false, the method still throws.
            // Example: helper true and StartSpat false gives !true || !false, which is true, so
            // the exception is thrown.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _spatManager.StartSpat(deviceSerialNumber),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT) || !operationResult)
            {
                // Something went wrong while starting the spat. Let application catch the error and to handle it.
                _logger.Error("An error occurred while starting compensation.");
                // A plain Exception carrying the resource text is the only failure signal; on
                // success the task completes with no value.
                throw new Exception(Resources.CompensationManager_ErrorOnStart);
            }
        }

        /// <inheritdoc/>
        public async Task ResetTest(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Reset SPAT");
            bool operationResult = false;

            const int TIMEOUT_MS = 15000;
            // Uses the same success rule as StartTest: the helper must return true and the
            // callback must report true within TIMEOUT_MS, or the reset resource message is
            // thrown.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _spatManager.StartSpat(deviceSerialNumber),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT_MS) || !operationResult)
            {
                _logger.Error("An error occurred while restarting compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnReset);
            }
        }

        /// <inheritdoc/>
        public async Task CancelTest(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Cancel SPAT");
            bool operationResult = false;

            const int TIMEOUT = 15000;
            // Cancel uses CancelSpat under the same rule; a failure throws the cancel resource
            // message rather than returning a flag.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _spatManager.CancelSpat(deviceSerialNumber),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT) || !operationResult)
            {
                _logger.Error("An error occurred while canceling compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnCancel);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Event triggered by the <see cref="_spatManager" /> when the compensation state is changed.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="args">Event arguments.</param>        
        private void OnSpatManagerSpatUpdate(object sender, GarroDex.Interfaces.SpatUpdateEventArgs args)
        {
            // Maps the SDK's numeric arrow direction. 0 gives Left and 1 gives Right; any other
            // value, such as 2 or -1, gives None instead of throwing.
            MovementDirection movementDirection = args.ArrowDirection switch
            {
                // 0 -> Left
                0 => MovementDirection.Left,
                // 1 -> Right
                1 => MovementDirection.Right,
                _ => MovementDirection.None
            };

            // Caliburn.Micro's Execute.OnUIThread runs the raise on the UI thread so subscribers
            // can update bound views. The sliding value and user-started flag pass through
            // unchanged.
            Execute.OnUIThread(() => SpatUpdate?.Invoke(this, new ArmCompensationStateChangedEventArgs(args.SlidingValue, movementDirection, args.UserStarted)));
        }

        /// <summary>
        /// Event triggered by the <see cref="_spatManager" /> when the spat results are received.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="args">Event arguments.</param>        
        private void OnSpatManagerSpatResults(object sender, GarroDex.Interfaces.SpatResultsEventArgs args)
        {
            // SpatPassed alone decides the overall status; the per-axis flags computed below do
            // not feed into it.
            CompensationStatus compensationStatus = args.SpatPassed ? CompensationStatus.Compensated : CompensationStatus.NotCompensated;
            Execute.OnUIThread(() =>
            {
                // Each axis passes when its result is strictly below ArmSpec. Example: with
                // ArmSpec 0.05, XResult 0.04 gives true, while XResult 0.05 gives false because
                // equality does not pass.
                SpatResults?.Invoke(this, new Core.Interfaces.EventArgs<SpatResult>(
                                            new SpatResult(args.XResult, args.XResult < args.ArmSpec,
                                            args.YResult, args.YResult < args.ArmSpec, args.ZResult, args.ZResult < args.ArmSpec,
                                            args.ArmSpec,
                                            compensationStatus,
                                            args.SpatReport)));
            });
        }

        /// <summary>
        /// Event triggered by the <see cref="_spatManager" /> when the compensation has a error.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="args">Event arguments.</param>        
        private void OnSpatManagerSpatErrorMessage(object sender, GarroDex.Interfaces.SpatErrorEventArgs args)
        {
            // The SDK error text is forwarded unchanged inside ErrorMsgEventArgs, on the UI
            // thread.
            Execute.OnUIThread(() => SpatErrorMessage?.Invoke(this, new ErrorMsgEventArgs(args.Error)));
        }

        /// <summary>
        /// Event triggered by the <see cref="_spatManager" /> when the compensation is completed.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="args">Event arguments.</param>        
        private void OnSpatManagerSpatCompleted(object sender, GarroDex.Interfaces.SpatCompleteEventArgs args)
        {
            // The SDK completion arguments are dropped; subscribers receive EventArgs.Empty as a
            // bare signal.
            Execute.OnUIThread(() => SpatCompleted?.Invoke(this, EventArgs.Empty));
        }

        #endregion

        #region IDisposable Methods

        /// <summary>
        /// Set by the first Dispose call, so any later call returns early.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Releases all resources used by this <see cref="SpatManager"/> instance.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            // Once these references are dropped, a later StartTest, ResetTest or CancelTest call
            // dereferences null, so the instance must not be reused after Dispose.
            _spatManager = null;
            _deviceManager = null;
        }

        #endregion

    }
}
