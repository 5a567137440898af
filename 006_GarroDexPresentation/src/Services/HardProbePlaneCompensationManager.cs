/*
 * Wraps a device-side hard probe plane compensation manager, created for one device serial number,
 * behind awaitable calls and UI-thread events. Each public method first validates the given serial
 * number through the device manager. It then runs a single device call through AsyncTaskHelper
 * with 15000 passed as the time-out. A failed outcome is logged and turned into an exception
 * carrying a localized resource message. Four handlers subscribed in the constructor receive
 * device events and re-raise them on the UI thread as this class's own events. Dispose detaches
 * those handlers and clears both references, so no method may be used afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using Serilog;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Defines the hard probe plane compensation manager
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HardProbePlaneCompensationManager : IHardProbePlaneCompensationManager, IDisposable
    {
        #region Private fields

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The device manager
        /// </summary>
        private IDeviceManager _deviceManager;

        /// <summary>
        /// The GarroDex hard probe plane compensation instance
        /// </summary>
        private GarroDex.Interfaces.IHardProbePlaneCompensationManager _hardProbePlaneCompensationManager;

        /// <summary>
        /// A flag for 'Dispose' call
        /// </summary>
        private bool _disposed;

        #endregion

        #region Public Events

        /// <summary>
        /// HardProbePlaneCompensationCompleted event
        /// </summary>
        public event EventHandler HardProbePlaneCompensationCompleted;

        /// <summary>
        /// HardProbePlaneCompensationErrorMessage event
        /// </summary>
        public event EventHandler<ErrorMsgEventArgs> HardProbePlaneCompensationErrorMessage;

        /// <summary>
        /// HardProbePlaneCompensationResults event
        /// </summary>
        public event EventHandler<HardProbePlaneCompensationResultEventArgs> HardProbePlaneCompensationResults;

        /// <summary>
        /// HardProbePlaneCompensationUpdate event
        /// </summary>
        public event EventHandler<Core.Interfaces.EventArgs<int>> HardProbePlaneCompensationUpdate;

        #endregion

        #region Constructor

        /// <summary>
        /// The device-side manager is created for the serial number the device manager holds at
        /// this moment, while every public method still takes a serial number of its own on each
        /// call.
        /// </summary>
        public HardProbePlaneCompensationManager(IDeviceManager deviceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _deviceManager = deviceManager;
            _hardProbePlaneCompensationManager = garroDexInterfaceFactory.CreateIHardProbePlaneCompensationManager(_deviceManager.DeviceSerialNumber);
            // These four subscriptions must stay in step with the four removals in Dispose, or
            // handlers remain attached to the device-side object after disposal.
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationCompleted += GarroDexEventsSourceOnOnHardProbePlaneCompensationComplete;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationErrorMessage += GarroDexEventsSourceOnOnHardProbePlaneCompensationErrorMessage;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationResults += GarroDexEventsSourceOnOnHardProbePlaneCompensationResults;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationUpdate += GarroDexEventsSourceOnOnHardProbePlaneCompensationUpdate;
            _logger = Log.ForContext<HardProbePlaneCompensationManager>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Starts hard probe plane compensation collection.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        public async Task Start(string deviceSerialNumber)
        {
            // This validation runs before any logging or device call, and the same step opens
            // every public method.
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Start Hard Probe Plane Compensation");

            // This value starts false and only the result callback changes it, so a call whose
            // callback never runs counts as a failure. The helper's own return value is ignored
            // here.
            var operationResult = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _hardProbePlaneCompensationManager.StartCompensation(deviceSerialNumber); },
                                                         result => { operationResult = result; },
                                                         15000);
            // Failure is reported only by throwing, and on success the method completes with no
            // value.
            if (!operationResult)
            {
                _logger.Error("An error occurred while starting plane measure.");
                throw new Exception(Properties.Resources.HardProbePlaneMeasure_ErrorOnStart);
            }
        }

        /// <summary>
        /// Cancel plane measure and revert to original plane.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        public async Task Cancel(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Cancel Hard Probe Plane Compensation");

            // This follows the same pattern as Start: only the callback result decides, and it
            // stays false unless the device call answers true.
            var operationResult = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _hardProbePlaneCompensationManager.CancelCompensation(deviceSerialNumber); },
                                                         result => { operationResult = result; },
                                                         15000);
            if (!operationResult)
            {
                _logger.Error("An error occurred while canceling plane measure.");
                throw new Exception(Properties.Resources.HardProbePlaneMeasure_ErrorOnCancel);
            }
        }

        /// <summary>
        /// Reset the plane measurement.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        public async Task Reset(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Reset hard probe plane compensation");

            var operationResult = false;
            // Both outcomes are kept here: resetResult is the helper's return value, and
            // operationResult is the device call's answer delivered through the callback.
            var resetResult = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _hardProbePlaneCompensationManager.ResetCompensation(deviceSerialNumber); },
                                                                            result => { operationResult = result; },
                                                                            15000);
            // With resetResult true and operationResult false, the device call answered false, so
            // a fresh Start is tried instead. With resetResult false, the check below throws
            // whatever operationResult holds. With both true, the method returns normally.
            if (resetResult && !operationResult)
            {
                _logger.Warning("Failed to reset hard probe plane compensation. Trying to start a new one");
                // Start repeats the validation, logs its own message, and on failure throws with
                // the start message rather than the reset one.
                await Start(deviceSerialNumber);
                return;
            }

            if (!operationResult || !resetResult)
            {
                _logger.Error("An error occurred while resetting plane measure.");
                throw new Exception(Properties.Resources.HardProbePlaneMeasure_ErrorOnReset);
            }
        }

        /// <summary>
        /// Complete Data Collection and prep for plane fit
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        public async Task<bool> CompleteDataCollection(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Complete Hard Probe Plane Compensation data collection");

            var operationResult = false;
            // Unlike the other steps, this method never throws on a failed device call. It returns
            // false, including when the callback never runs, and the caller must act on it.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _hardProbePlaneCompensationManager.CompleteDataCollection(deviceSerialNumber); },
                result => { operationResult = result; },
                15000);
            return operationResult;
        }

        /// <summary>
        /// Save and complete hard probe plane compensation
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        public async Task CompleteCompensation(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Finish Hard Probe Plane Compensation");

            var operationResult = false;
            // OkayCompensation is the device call made for the final step, and a false answer
            // throws with the save message.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _hardProbePlaneCompensationManager.OkayCompensation(deviceSerialNumber); },
                                                         result => { operationResult = result; },
                                                         15000);
            if (!operationResult)
            {
                _logger.Error("An error occurred while completing hard probe plane");
                throw new Exception(Properties.Resources.HardProbePlaneMeasure_ErrorOnSave);
            }
        }
        
        /// <summary>
        /// Discard last plane measured point.
        /// </summary>
        /// <param name="deviceSerialNumber"> The device serial number. </param>
        public async Task DiscardLastPoint(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Discard Last Point On Hard Probe Plane Compensation");

            var operationResult = false;
            // Both the helper's return value and the device answer must be true, and either one
            // being false throws.
            var isDiscartPointSuccessful = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _hardProbePlaneCompensationManager.GoBackAPoint(deviceSerialNumber); },
                                                                                         result => { operationResult = result; },
                                                                                         15000);
            if (!operationResult || !isDiscartPointSuccessful)
            {
                _logger.Error("An error occurred while discarding the last point.");
                throw new Exception(Properties.Resources.HardProbePlaneMeasure_ErrorOnDiscardLastPoint);
            }
        }

        /// <summary>
        /// Get the last plane measured
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <returns>The information of the plane</returns>
        public async Task<IPlaneInfo> GetPlaneInfo(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
            
            // This starts as null, so a callback that never runs and a null plane from the device
            // both end in the exception below.
            IPlaneInfo operationResult = null;
            var getInfoResult = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _hardProbePlaneCompensationManager.GetPlaneInfo(deviceSerialNumber); },
                planeInfo => { operationResult = planeInfo; },
                15000);
            
            if (!getInfoResult || operationResult == null)
            {
                _logger.Error("An error occurred while loading the last plane measured.");
                throw new Exception(Properties.Resources.HardProbePlaneMeasure_ErrorOnGetPlaneInfo);
            }

            return operationResult;
        }
        
        /// <summary>
        /// Set the plane information
        /// </summary>
        /// <param name="deviceSerialNumber"> The device's serial number.</param>
        /// <param name="planeInfo"> The plane information.</param>
        public async Task SetPlaneInfo(string deviceSerialNumber, IPlaneInfo planeInfo)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
            
            // The null-conditional operators keep this log line from failing on a null planeInfo,
            // which is still passed unchanged to the device call.
            _logger.Information($"Set hard probe plane: MaxError={planeInfo?.MaxError} TwoSigma={planeInfo?.TwoSigma}");

            // Unlike the other methods, this one uses AsyncTaskHelper.Run. The first delegate
            // makes one SetPlaneInfo attempt and returns its success, logging a warning when it
            // fails.
            var isSetPlaneSuccessful = await AsyncTaskHelper.Run(() =>
            {
                if (_hardProbePlaneCompensationManager.SetPlaneInfo(deviceSerialNumber, planeInfo))
                {
                    return true;
                }
                
                _logger.Warning("Failed to set hard probe plane");
                return false;
            }, result =>
            {
                // The second delegate returns true only when the attempt failed, and it is given
                // to the helper together with retries: 5 and a 1000 ms delay. A successful attempt
                // makes it return false.
                if (!result)
                    _logger.Warning("Retry set hard probe plane");

                return !result;
            }, retries: 5, millisecondsDelayBetweenRetries: 1000, millisecondsTimeout: 15000);

            // isSetPlaneSuccessful is whatever Run returns once it finishes, and false throws with
            // the same save message that CompleteCompensation uses.
            if (!isSetPlaneSuccessful)
            {
                _logger.Error("An error occurred while setting hard probe plane");
                throw new Exception(Properties.Resources.HardProbePlaneMeasure_ErrorOnSave);
            }
        }
        #endregion

        #region Event handling

        /// <summary>
        /// A Hard Probe Plane Compensation update event triggered form the device, that provides the current collection statistics
        /// </summary>
        private void GarroDexEventsSourceOnOnHardProbePlaneCompensationUpdate(object sender, HardProbePlaneCompensationUpdateEventArgs args)
        {
            // Only the total point count from the device update is forwarded, wrapped in
            // EventArgs<int>. The subscriber check runs inside the UI-thread delegate, so it sees
            // the subscribers present when that delegate executes.
            Execute.OnUIThread(() => HardProbePlaneCompensationUpdate?.Invoke(this, new Core.Interfaces.EventArgs<int>(args.TotalPointCount)));
        }

        /// <summary>
        /// A Hard Probe Plane Compensation results event triggered from the device
        /// </summary>
        private void GarroDexEventsSourceOnOnHardProbePlaneCompensationResults(object sender, HardProbePlaneCompensationResultsEventArgs args)
        {
            // The device's pass flag maps to Passed or Failed only, so this handler never produces
            // any other status.
            var compensationStatus = args.CompensationPassed ? CompensationStatus.Passed : CompensationStatus.Failed;
            
            Execute.OnUIThread(() => HardProbePlaneCompensationResults?.
                Invoke(this, new HardProbePlaneCompensationResultEventArgs(compensationStatus, args.PlaneInfo)));
        }

        /// <summary>
        /// A Hard Probe Plane Compensation error message event triggered from the device
        /// </summary>
        private void GarroDexEventsSourceOnOnHardProbePlaneCompensationErrorMessage(object sender, HardProbePlaneCompensationErrorEventArgs args)
        {
            // The device error value passes through unchanged as ErrorId of the new
            // ErrorMsgEventArgs.
            Execute.OnUIThread(() => HardProbePlaneCompensationErrorMessage?.Invoke(this, new ErrorMsgEventArgs(args.Error)));
        }

        /// <summary>
        /// A Hard Probe Plane Compensation complete event triggered from the device
        /// </summary>
        private void GarroDexEventsSourceOnOnHardProbePlaneCompensationComplete(object sender, HardProbePlaneCompensationCompleteEventArgs args)
        {
            // This event carries no data, so subscribers learn only that the device reported
            // completion.
            Execute.OnUIThread(() => HardProbePlaneCompensationCompleted?.Invoke(this, EventArgs.Empty));
        }

        #endregion
        
        /// <summary>
        /// Dispose method to unsubscribe from all events 
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;

            // The flag is set before detaching, so a second Dispose call returns at once instead
            // of touching the fields cleared below.
            _disposed = true;
         
            // Each removal mirrors one subscription in the constructor, so adding a device event
            // means adding both.
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationCompleted -= GarroDexEventsSourceOnOnHardProbePlaneCompensationComplete;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationErrorMessage -= GarroDexEventsSourceOnOnHardProbePlaneCompensationErrorMessage;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationResults -= GarroDexEventsSourceOnOnHardProbePlaneCompensationResults;
            _hardProbePlaneCompensationManager.HardProbePlaneCompensationUpdate -= GarroDexEventsSourceOnOnHardProbePlaneCompensationUpdate;
            // Once these fields are cleared, any public method would dereference null, so a
            // disposed instance must not be used.
            _hardProbePlaneCompensationManager = null;
            _deviceManager = null;
        }
    }
}
