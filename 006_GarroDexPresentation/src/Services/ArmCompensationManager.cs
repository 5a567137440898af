/*
 * Wraps a per-device user compensation service: start, save, cancel and reset requests become
 * awaited calls limited to 15 seconds, and the service's four events are relayed on the UI thread
 * under this class's own event types. The constructor builds the service through the factory for
 * the device manager's serial number and subscribes all four handlers. Dispose removes those same
 * subscriptions and drops both references, so the instance must not be used afterwards. Each
 * request first validates the device through the device manager. It throws a plain Exception with
 * a localized message when the operation fails or runs out of time.
 */
namespace GarroDex.Presentation.Services
{
    using System;
    using System.Threading.Tasks;
    using Core.Interfaces;
    using DataModels.Probe.Calibration;
    using Helpers;
    using Interfaces;
    using Properties;
    using Serilog;

    using GarroDex.Interfaces;


    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ArmCompensationManager : IArmCompensationManager, IDisposable
    {
        private readonly ILogger _logger;
        private IDeviceManager _deviceManager;
        private IUserCompensationManager _userCompensationManager;
        private bool _disposed;

        /// <summary>
        /// The service is bound to the serial number the device manager holds right now, while each
        /// request method passes its own serial number argument. All four handlers attached here
        /// are detached one for one in Dispose, and until then the service holds this instance
        /// through them.
        /// </summary>
        public ArmCompensationManager(IDeviceManager deviceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            this._deviceManager = deviceManager;
            this._userCompensationManager = garroDexInterfaceFactory.CreateIUserCompensationManager(_deviceManager.DeviceSerialNumber);
            this._userCompensationManager.UserCompensationCompleted += GarroDexEventsSourceOnOnUserCompensationComplete;
            this._userCompensationManager.UserCompensationErrorMessage += GarroDexEventsSourceOnOnUserCompensationErrorMessage;
            this._userCompensationManager.UserCompensationResults += GarroDexEventsSourceOnOnUserCompensationResults;
            this._userCompensationManager.UserCompensationUpdate += GarroDexEventsSourceOnOnUserCompensationUpdate;
            _logger = Log.ForContext<ArmCompensationManager>();
        }

        /// <summary>
        /// All four events are raised through Caliburn.Micro on the UI thread and null-checked
        /// first, so having no subscriber is harmless.
        /// </summary>
        public event EventHandler UserCompensationCompleted;
        public event EventHandler<ErrorMsgEventArgs> UserCompensationErrorMessage;
        public event EventHandler<EventArgs<ArmCompensationResult>> UserCompensationResults;
        public event EventHandler<ArmCompensationStateChangedEventArgs> UserCompensationUpdate;

        /// <summary>
        /// Validates the device, then asks the service to start and waits at most 15000 ms.
        /// operationResult starts false and only the result callback sets it, so the call fails
        /// when the helper reports failure or timeout and also when the service returns false.
        /// Either way an error is logged and an Exception with the start message is thrown.
        /// </summary>
        public async Task StartCompensationAsync(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Start Arm Compensation");

            bool operationResult = false;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => this._userCompensationManager.StartUserCompensation(deviceSerialNumber), result => operationResult = result, 15000) || !operationResult)
            {
                _logger.Error("An error occurred while starting compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnStart);
            }
        }

        /// <summary>
        /// Same validation, 15000 ms limit and failure rule as start, with the save call and its
        /// own error message.
        /// </summary>
        public async Task SaveCompensationAsync(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Save Arm Compensation");

            bool operationResult = false;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => this._userCompensationManager.SaveUserCompensation(deviceSerialNumber), result => operationResult = result, 15000) || !operationResult)
            {
                _logger.Error("An error occurred while saving compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnSave);
            }
        }

        /// <summary>
        /// Same pattern again, calling the service's cancel operation and throwing the cancel
        /// message on failure.
        /// </summary>
        public async Task CancelCompensationAsync(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Cancel Arm Compensation");

            bool operationResult = false;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => this._userCompensationManager.CancelUserCompensation(deviceSerialNumber), result => operationResult = result, 15000) || !operationResult)
            {
                _logger.Error("An error occurred while canceling compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnCancel);
            }
        }

        /// <summary>
        /// Reset is carried out by the service's DisableUserCompensation call, under the same limit
        /// and failure rule.
        /// </summary>
        public async Task ResetCompensationAsync(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Reset Arm Compensation");

            bool operationResult = false;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => this._userCompensationManager.DisableUserCompensation(deviceSerialNumber), result => operationResult = result, 15000) || !operationResult)
            {
                _logger.Error("An error occurred while resetting compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnReset);
            }
        }

        /// <summary>
        /// The _disposed flag makes repeated calls return at once. Unsubscribing must happen before
        /// the field is nulled, because the removals need the live service reference.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            this._userCompensationManager.UserCompensationCompleted -= GarroDexEventsSourceOnOnUserCompensationComplete;
            this._userCompensationManager.UserCompensationErrorMessage -= GarroDexEventsSourceOnOnUserCompensationErrorMessage;
            this._userCompensationManager.UserCompensationResults -= GarroDexEventsSourceOnOnUserCompensationResults;
            this._userCompensationManager.UserCompensationUpdate -= GarroDexEventsSourceOnOnUserCompensationUpdate;

            _userCompensationManager = null;
            _deviceManager = null;
        }

        /// <summary>
        /// Maps the service's numeric ArrowDirection to MovementDirection: 0 gives Left, 1 gives
        /// Right, and any other value, such as 2 or -1, gives None. The sliding value and the
        /// started flag pass through unchanged.
        /// </summary>
        private void GarroDexEventsSourceOnOnUserCompensationUpdate(object sender, UserCompensationUpdateEventArgs args)
        {
            MovementDirection direction;

            switch (args.ArrowDirection)
            {
                case 0:
                    direction = MovementDirection.Left;
                    break;
                case 1:
                    direction = MovementDirection.Right;
                    break;
                default:
                    direction = MovementDirection.None;
                    break;
            }

            // Execute.OnUIThread runs subscribers on the UI thread, whatever thread the service
            // raised its event on.
            Caliburn.Micro.Execute.OnUIThread(() =>
                UserCompensationUpdate?.Invoke(
                    this,
                    new ArmCompensationStateChangedEventArgs(
                        args.SlidingValue,
                        direction,
                        args.UserStarted)));
        }

        /// <summary>
        /// The result is built with the current X, Y and Z values first and the previous three
        /// after them, in that order.
        /// </summary>
        private void GarroDexEventsSourceOnOnUserCompensationResults(object sender, UserCompensationResultsEventArgs args)
        {
            Caliburn.Micro.Execute.OnUIThread(() =>
                UserCompensationResults?.Invoke(
                    this,
                    new EventArgs<ArmCompensationResult>(
                        new ArmCompensationResult(
                            args.XResult,
                            args.YResult,
                            args.ZResult,
                            args.XResultPrevious,
                            args.YResultPrevious,
                            args.ZResultPrevious))));
        }

        /// <summary>
        /// Only the error text is forwarded, wrapped in ErrorMsgEventArgs.
        /// </summary>
        private void GarroDexEventsSourceOnOnUserCompensationErrorMessage(object sender, UserCompensationErrorEventArgs args)
        {
            Caliburn.Micro.Execute.OnUIThread(() =>
                UserCompensationErrorMessage?.Invoke(
                    this,
                    new ErrorMsgEventArgs(args.Error)));
        }

        /// <summary>
        /// The service's completion arguments are dropped, and subscribers receive EventArgs.Empty.
        /// </summary>
        private void GarroDexEventsSourceOnOnUserCompensationComplete(object sender, UserCompensationCompleteEventArgs args)
        {
            Caliburn.Micro.Execute.OnUIThread(() =>
                this.UserCompensationCompleted?.Invoke(this, EventArgs.Empty));
        }
    }
}
