/*
 * Wraps a laser line probe plane compensation manager that a factory creates for one device,
 * exposing async start, cancel, reset and save operations and re-raising its three events on the
 * UI thread. Each operation first validates the device, logs, runs the underlying call through
 * AsyncTaskHelper with a 15-second limit, and throws a localized exception when the call does not
 * report success. The constructor subscribes to the underlying events and Dispose removes those
 * subscriptions and drops both references.
 */
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Services
{
    [ExcludeFromCodeCoverage]
    public class LlpPlaneCompensationManager : ILlpPlaneCompensationManager, IDisposable
    {
        private readonly ILogger _logger;

        private IDeviceManager _deviceManager;
        private ILaserLineProbePlaneCompensationManager _llpPlaneCompensationManager;

        private bool _disposed = false;

        public LlpPlaneCompensationManager(
            IDeviceManager deviceManager,
            GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            // The device manager must be stored before the next line, which reads its serial
            // number to bind the underlying manager to that device.
            _deviceManager = deviceManager;
            _llpPlaneCompensationManager = garroDexInterfaceFactory.CreateILaserLineProbePlaneCompensationManager(_deviceManager.DeviceSerialNumber);
            // These three subscriptions are undone one-for-one in Dispose; adding a handler here
            // without removing it there keeps this object reachable from the underlying manager.
            _llpPlaneCompensationManager.LaserLineProbePlaneCompensationCompleted += OnLaserLineProbePlaneCompensationCompleted;
            _llpPlaneCompensationManager.LaserLineProbePlaneCompensationResults += OnLaserLineProbePlaneCompensationResults;
            _llpPlaneCompensationManager.LaserLineProbePlaneCompensationUpdate += OnLaserLineProbePlaneCompensationUpdate;

            _logger = Log.ForContext<LlpPlaneCompensationManager>();
        }

        public event EventHandler CompensationCompleted;

        public event EventHandler<CompensationResultEventArgs> CompensationResults;

        public event EventHandler<LaserLineProbePlaneCompensationUpdateEventArgs> CompensationUpdate;

        public async Task Start(string deviceSerialNumber, IPlaneInfo planeData, bool guidance)
        {
            // Runs before any logging or hardware call, so the operation is not attempted for a
            // device that fails validation.
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            // The null-conditional reads keep a null planeData from throwing here; the null is
            // still passed on to StartCompensation.
            _logger.Information($"Start LLP Plane Compensation: MaxError={planeData?.MaxError} TwoSigma={planeData?.TwoSigma}");

            // Starts false so that if the result callback is never invoked, the method treats the
            // operation as failed and throws.
            bool operationResult = false;
            // TimeSpan.FromSeconds(15).TotalMilliseconds gives 15000, cast to int for the helper's
            // millisecond parameter.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _llpPlaneCompensationManager.StartCompensation(deviceSerialNumber, planeData, guidance),
                 (result) => operationResult = result,
                 (int)TimeSpan.FromSeconds(15).TotalMilliseconds);

            if (!operationResult)
            {
                _logger.Error($"An error occurred while starting compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnStart);
            }
        }

        public async Task Cancel(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Cancel LLP Plane Compensation");

            bool operationResult = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _llpPlaneCompensationManager.CancelCompensation(deviceSerialNumber),
                 (result) => operationResult = result,
                 (int)TimeSpan.FromSeconds(15).TotalMilliseconds);

            if (!operationResult)
            {
                _logger.Error($"An error occurred while canceling compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnCancel);
            }
        }

        public async Task Reset(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Reset LLP Plane Compensation");

            bool operationResult = false;
            // Unlike the other operations, Reset also checks the helper's return value, so it
            // throws if either the returned flag or the reported result is false.
            bool completed = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _llpPlaneCompensationManager.ResetCompensation(deviceSerialNumber),
                 (result) => operationResult = result,
                 (int)TimeSpan.FromSeconds(15).TotalMilliseconds);

            if (!operationResult || !completed)
            {
                _logger.Error($"An error occurred while restarting compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnReset);
            }
        }

        public async Task Save(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            _logger.Information("Save LLP Plane Compensation");

            bool operationResult = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _llpPlaneCompensationManager.OkayCompensation(deviceSerialNumber),
                 (result) => operationResult = result,
                 (int)TimeSpan.FromSeconds(15).TotalMilliseconds);

            if (!operationResult)
            {
                _logger.Error($"An error occurred while saving compensation.");
                throw new Exception(Resources.CompensationManager_ErrorOnSave);
            }
        }

        public void Dispose()
        {
            // Makes Dispose idempotent: a second call returns here instead of unsubscribing
            // through the field that the first call set to null.
            if (_disposed)
                return;

            _disposed = true;

            _llpPlaneCompensationManager.LaserLineProbePlaneCompensationCompleted -= OnLaserLineProbePlaneCompensationCompleted;
            _llpPlaneCompensationManager.LaserLineProbePlaneCompensationResults -= OnLaserLineProbePlaneCompensationResults;
            _llpPlaneCompensationManager.LaserLineProbePlaneCompensationUpdate -= OnLaserLineProbePlaneCompensationUpdate;

            _llpPlaneCompensationManager = null;
            _deviceManager = null;
        }

        /// <summary>
        /// Called when LLP compensation provides feedback about the current reading
        /// </summary>
        private void OnLaserLineProbePlaneCompensationUpdate(object sender, LaserLineProbePlaneCompensationUpdateEventArgs args)
        {
            // Execute.OnUIThread marshals the raise onto the UI thread so subscribers can touch
            // view-bound state; with no subscribers the null-conditional makes it a no-op.
            Execute.OnUIThread(() => CompensationUpdate?.Invoke(this, args));
        }

        /// <summary>
        /// Called when LLP compensation is complete and results can be fetched
        /// </summary>
        private void OnLaserLineProbePlaneCompensationResults(object sender, LaserLineProbePlaneCompensationResultsEventArgs args)
        {
            CompensationStatus status;

            // Status mapping: a valid solution with IsCompensated true gives ValidAndPassed, a
            // valid one with IsCompensated false gives ValidButOutOfTolerance, and any invalid
            // solution gives Invalid regardless of the result contents.
            if (args.IsValidSolution)
            {
                status = args.CompensationResult.IsCompensated
                             ? CompensationStatus.ValidAndPassed
                             : CompensationStatus.ValidButOutOfTolerance;
            }
            else
            {
                status = CompensationStatus.Invalid;
            }

            // The underlying CompensationResult is forwarded alongside the derived status,
            // including when the status is Invalid.
            Execute.OnUIThread(() => CompensationResults?.Invoke(this, new CompensationResultEventArgs(status, args.CompensationResult)));
        }

        /// <summary>
        /// Called when LLP compensation terminates
        /// </summary>
        private void OnLaserLineProbePlaneCompensationCompleted(object sender, LaserLineProbePlaneCompensationCompleteEventArgs args)
        {
            // The underlying completion arguments are not forwarded; subscribers only learn that
            // compensation ended and get EventArgs.Empty.
            Execute.OnUIThread(() => CompensationCompleted?.Invoke(this, EventArgs.Empty));
        }
    }
}
