using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using Serilog;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Hole Compensation Manager. This object interfaces directly with the Compensation Assistant DLL object.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HoleCompensationManager : IHoleCompensationManager, IDisposable
    {
        #region Private fields

        /// <summary>
        /// Logger
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The device manager
        /// </summary>
        private IDeviceManager _deviceManager;

        /// <summary>
        /// The GarroDex hole compensation instance
        /// </summary>
        private GarroDex.Interfaces.IHoleCompensationManager _holeCompensationImplementer;

        /// <summary>
        /// A flag for 'Dispose' call
        /// </summary>
        private bool _disposed;

        #endregion

        #region Public events

        /// <summary>
        /// Occurs when 7th axis rotation test completes
        /// </summary>
        public event EventHandler HoleCompensation7AxisRotationUpdate;

        /// <summary>
        /// Occurs when the probe adapter state updates
        /// </summary>
        public event EventHandler HoleCompensationProbeAdapterUpdate;

        /// <summary>
        /// Occurs when hole compensation completed
        /// </summary>
        public event EventHandler HoleCompensationCompleted;

        /// <summary>
        /// Occurs when a hole compensation error message returned
        /// </summary>
        public event EventHandler<ErrorMsgEventArgs> HoleCompensationErrorMessage;

        /// <summary>
        /// Occurs when hole compensation results returned
        /// </summary>
        public event EventHandler<CompensationResultEventArgs> HoleCompensationResults;

        /// <summary>
        /// Occurs when hole compensation state updates
        /// </summary>
        public event EventHandler<HoleCompensationStateUpdatedEventArgs> HoleCompensationUpdated;

        /// <summary>
        /// Occurs when hole compensation updates for 6 Axis Probe Guided mode
        /// </summary>
        public event EventHandler<HoleCompensationSixAxisGuidedUpdateEventArgs> HoleCompensationSixAxisGuidedUpdated;

        #endregion

        #region Constructor

        /// <summary>
        /// Handlers are attached to the device-side manager here and removed only in Dispose.
        /// </summary>
        public HoleCompensationManager(IDeviceManager deviceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _deviceManager = deviceManager;
            _holeCompensationImplementer = garroDexInterfaceFactory.CreateIHoleCompensationManager(_deviceManager.DeviceSerialNumber);
            _holeCompensationImplementer.HoleCompensation7AxisRotationUpdate += OnGarroDexEventsSourceHoleCompensation7AxisRotationUpdate;
            _holeCompensationImplementer.HoleCompensationCompleted += OnGarroDexEventsSourceHoleCompensationComplete;
            _holeCompensationImplementer.HoleCompensationErrorMessage += OnGarroDexEventsSourceHoleCompensationErrorMessage;
            _holeCompensationImplementer.HoleCompensationResults += OnGarroDexEventsSourceHoleCompensationResults;
            _holeCompensationImplementer.HoleCompensationUpdate += OnGarroDexEventsSourceHoleCompensationUpdate;
            _holeCompensationImplementer.HoleCompensationProbeAdapterUpdate += OnGarroDexEventsSourceOnHoleCompensationProbeAdapterUpdate;
            _holeCompensationImplementer.HoleCompensationSixAxisGuidedUpdate += HoleCompensationImplementerOnHoleCompensationSixAxisGuidedUpdate;
            _logger = Log.ForContext<HoleCompensationManager>();
        }

        #endregion

        #region Public methods
        
        /// <summary>
        /// Start Hole Compensation For Probe.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="hasGuidance">Has Guidance</param>
        /// <param name="enableAdapter">Should hole compensation use the probe adapter</param>
        public async Task StartCompensation(string deviceSerialNumber, bool hasGuidance, bool enableAdapter)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Start Hole Compensation");

            var operationResult = false;
            // Device updates are switched on before starting; if this fails or times out, the
            // start call is skipped.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _deviceManager.Device.EnableGarroDexUpdates(true); },
                                                         result => { operationResult = result; },
                                                         15000);
            if (operationResult)
            {
                // Cleared so a timeout on the second call is not hidden by the earlier success.
                operationResult = false;
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _holeCompensationImplementer.StartCompensation(deviceSerialNumber, hasGuidance, enableAdapter); },
                                                             result => { operationResult = result; },
                                                             15000);
            }

            if (!operationResult)
            {
                _logger.Error("An error occurred while starting compensation.");
                throw new Exception(Properties.Resources.CompensationManager_ErrorOnStart);
            }
        }

        /// <summary>
        /// Reset Hole Compensation
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="hasGuidance">Has Guidance.</param>
        /// <param name="enableAdapter">Should hole compensation use the probe adapter.</param>
        public async Task ResetCompensation(string deviceSerialNumber, bool hasGuidance, bool enableAdapter)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Reset Hole Compensation");

            var operationResult = false;
            // Unlike the plane reset, a refused reset throws here and does not start a new run.
            var resetResult = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _holeCompensationImplementer.ResetCompensation(deviceSerialNumber, hasGuidance, enableAdapter); },
                                                                            result => { operationResult = result; },
                                                                            15000);
            if (!operationResult || !resetResult)
            {
                _logger.Error("An error occurred while restarting compensation.");
                throw new Exception(Properties.Resources.CompensationManager_ErrorOnReset);
            }
        }

        /// <summary>
        /// Finish Hole Compensation For Probe At Device.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        public async Task SaveCompensation(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Save Hole Compensation");

            var operationResult = false;
            // Updates are switched off before saving; if this fails, the device is never asked to
            // save.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _deviceManager.Device.EnableGarroDexUpdates(false); },
                                                         result => { operationResult = result; },
                                                         15000);
            if (operationResult)
            {
                // Cleared so that a timed-out save does not count as success.
                operationResult = false;
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _holeCompensationImplementer.OkayCompensation(deviceSerialNumber); },
                                                             result => { operationResult = result; },
                                                             15000);
            }

            if (!operationResult)
            {
                _logger.Error("An error occurred while saving compensation.");
                throw new Exception(Properties.Resources.CompensationManager_ErrorOnSave);
            }
        }

        /// <summary>
        /// Cancels the hole compensation for a given device
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="disableGarroDexUpdates"> should it disable GarroDex updates</param>
        /// <param name="abortIfRecording"> should it abort the compensation with the points it recorded</param>
        public async Task CancelCompensation(string deviceSerialNumber, bool disableGarroDexUpdates = true, bool abortIfRecording = true)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Cancel Hole Compensation");

            // Starts as true so that, when updates are left on, the cancel call still runs.
            var operationResult = true;
            if (disableGarroDexUpdates)
            {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _deviceManager.Device.EnableGarroDexUpdates(false); },
                                                             result => { operationResult = result; },
                                                             15000);
            }

            // Without abortIfRecording the compensation is only stopped: the device cancel, which
            // drops the points recorded so far, is not called.
            if (operationResult && abortIfRecording)
            {
                // Cleared so that a timed-out cancel is not taken as success.
                operationResult = false;
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _holeCompensationImplementer.CancelCompensation(deviceSerialNumber); },
                                                             result => { operationResult = result; },
                                                             15000);
            }

            if (!operationResult)
            {
                _logger.Error("An error occurred while canceling compensation.");
                throw new Exception(Properties.Resources.CompensationManager_ErrorOnCancel);
            }
        }

        /// <summary>
        /// Gets the probe vector projection angle
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="x">The x value.</param>
        /// <param name="y">The y value.</param>
        /// <param name="z">The z value.</param>
        /// <param name="a">The a value.</param>
        /// <param name="b">The b value.</param>
        /// <param name="c">The c value.</param>
        /// <returns>The probe vector projection angle</returns>
        public async Task<double?> GetProbeVectorProjectionAngle(string deviceSerialNumber, double x, double y, double z, double a, double b, double c)
        {
            // Null means the call timed out, since no device check is made and nothing is thrown
            // here.
            double? operationResult = null;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => { return _holeCompensationImplementer.GetProbeVectorProjectionAngle(x, y, z, a, b, c); },
                result => { operationResult = result; },
                15000);
            return operationResult;
        }

        #endregion

        #region Event handling

        /// <summary>
        /// A Hole Compensation update event has occurred on the device. Alert all clients.
        /// </summary>
        private void OnGarroDexEventsSourceHoleCompensationUpdate(object sender, HoleCompensationUpdateEventArgs args)
        {
            // CoveredRegions becomes SectionsState and Guidance becomes HasGuidance; note the
            // constructor takes its arguments in a different order from the properties.
            Execute.OnUIThread(() => HoleCompensationUpdated?.
                Invoke(this, new HoleCompensationStateUpdatedEventArgs(args.TotalPointCount, args.CoveredRegions, args.Guidance, args.NonGuidedSet)));
        }

        /// <summary>
        /// A Hole Compensation 6 Axis Probe Guided update event triggered form the device, 
        /// that provides guidance to the 6 axis probe adapter user.
        /// </summary>
        private void HoleCompensationImplementerOnHoleCompensationSixAxisGuidedUpdate(object sender, HoleCompensationSixAxisGuidedUpdateEventArgs args)
        {
            // The device's event arguments are passed on as they are, with no copy.
            Execute.OnUIThread(() => HoleCompensationSixAxisGuidedUpdated?.Invoke(this, args));
        }

        /// <summary>
        /// A Hole Compensation results event triggered from the device
        /// </summary>
        private void OnGarroDexEventsSourceHoleCompensationResults(object sender, HoleCompensationResultsEventArgs args)
        {
            CompensationStatus compensationStatus;
            // An invalid solution gives Invalid whatever the compensation flag says; only a valid
            // one is checked for Passed or Failed.
            if (args.IsValidSolution)
                compensationStatus = args.ProbeCompensationResult.IsCompensated ? CompensationStatus.Passed : CompensationStatus.Failed;
            else
                compensationStatus = CompensationStatus.Invalid;

            Execute.OnUIThread(() => HoleCompensationResults?.Invoke(this, new CompensationResultEventArgs(compensationStatus, args.ProbeCompensationResult)));
        }

        /// <summary>
        /// A Hole Compensation error message event triggered from the device
        /// </summary>
        private void OnGarroDexEventsSourceHoleCompensationErrorMessage(object sender, HoleCompensationErrorEventArgs args)
        {
            Execute.OnUIThread(() => HoleCompensationErrorMessage?.Invoke(this, new ErrorMsgEventArgs(args.Error)));
        }

        /// <summary>
        /// A Hole Compensation complete event triggered from the device
        /// </summary>
        private void OnGarroDexEventsSourceHoleCompensationComplete(object sender, HoleCompensationCompleteEventArgs args)
        {
            Execute.OnUIThread(() => HoleCompensationCompleted?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// A Hole Compensation 7th Axis Rotation test complete event triggered from the device
        /// </summary>
        private void OnGarroDexEventsSourceHoleCompensation7AxisRotationUpdate(object sender, HoleCompensation7AxisRotationUpdateEventArgs args)
        {
            Execute.OnUIThread(() => HoleCompensation7AxisRotationUpdate?.Invoke(this, EventArgs.Empty));
        }
        
        /// <summary>
        /// A Hole Compensation event is called by the 6 axis probe is enabled/disabled 
        /// </summary>
        private void OnGarroDexEventsSourceOnHoleCompensationProbeAdapterUpdate(object sender, HoleCompensationProbeAdapterUpdateEventArgs args)
        {
            Execute.OnUIThread(() => HoleCompensationProbeAdapterUpdate?.Invoke(this, EventArgs.Empty));
        }

        #endregion
        
        /// <summary>
        /// Dispose method to unsubscribe from all events 
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing, so Dispose can be called more than once.
            if (_disposed) return;

            _disposed = true;

            _holeCompensationImplementer.HoleCompensation7AxisRotationUpdate -= OnGarroDexEventsSourceHoleCompensation7AxisRotationUpdate;
            _holeCompensationImplementer.HoleCompensationCompleted -= OnGarroDexEventsSourceHoleCompensationComplete;
            _holeCompensationImplementer.HoleCompensationErrorMessage -= OnGarroDexEventsSourceHoleCompensationErrorMessage;
            _holeCompensationImplementer.HoleCompensationResults -= OnGarroDexEventsSourceHoleCompensationResults;
            _holeCompensationImplementer.HoleCompensationUpdate -= OnGarroDexEventsSourceHoleCompensationUpdate;
            _holeCompensationImplementer.HoleCompensationProbeAdapterUpdate -= OnGarroDexEventsSourceOnHoleCompensationProbeAdapterUpdate;
            _holeCompensationImplementer.HoleCompensationSixAxisGuidedUpdate -= HoleCompensationImplementerOnHoleCompensationSixAxisGuidedUpdate;
            // After Dispose the fields are null, so later calls on this instance throw.
            _holeCompensationImplementer = null;
            _deviceManager = null;
        }
    }
}
