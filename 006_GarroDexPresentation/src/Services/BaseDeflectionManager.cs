/*
 * Adapts the interfaces-level base deflection implementer, built for the device manager's serial
 * number, to presentation use. Start and Stop validate the device, then run the implementer call
 * through the timeout helper with a 15000 limit. The implementer's two events are re-raised on the
 * UI thread as presentation event args. The constructor subscribes to those events and Dispose
 * unsubscribes and nulls both references, so calls after Dispose reach null fields.
 */
namespace GarroDex.Presentation.Services
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    using GarroDex.Interfaces;
    using GarroDex.Presentation.Helpers;

    using Caliburn.Micro;

    [ExcludeFromCodeCoverage]
    public class BaseDeflectionManager : IBaseDeflectionManager
    {
        private IDeviceManager _deviceManager;
        private GarroDex.Interfaces.IBaseDeflectionManager _baseDeflectionImplementer;

        private bool _disposed;

        public event EventHandler<BaseDeflectionUpdateEventArgs> BaseDeflectionUpdate;

        public event EventHandler<BaseDeflectionPointTakenEventArgs> BaseDeflectionPointTaken;

        public BaseDeflectionManager(IDeviceManager deviceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            this._deviceManager = deviceManager;
            // The implementer is bound to the serial number read at construction. Start and Stop
            // still pass their own deviceSerialNumber argument to it.
            this._baseDeflectionImplementer = garroDexInterfaceFactory.CreateIBaseDeflectionManager(this._deviceManager.DeviceSerialNumber);
            this._baseDeflectionImplementer.BaseDeflectionPointTaken += this.OnBaseDeflectionManagerBaseDeflectionPointTaken;
            this._baseDeflectionImplementer.BaseDeflectionUpdate += this.OnBaseDeflectionManagerBaseDeflectionUpdate;
        }

        public async Task<bool> Start(string deviceSerialNumber)
        {
            // Validation runs before any call reaches the implementer.
            this._deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            bool operationResult = false;

            // False is returned when the helper itself reports false. Otherwise the value the
            // callback stored is returned, and that value stays false if the callback never ran.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                    () => this._baseDeflectionImplementer.StartBaseDeflection(deviceSerialNumber),
                    result => { operationResult = result; },
                    15000))
            {
                return false;
            }

            return operationResult;
        }

        public async Task<bool> Stop(string deviceSerialNumber)
        {
            this._deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            bool operationResult = false;

            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                    () => this._baseDeflectionImplementer.StopBaseDeflection(deviceSerialNumber),
                    result => { operationResult = result; },
                    15000))
            {
                return false;
            }

            return operationResult;
        }

        /// <summary>
        /// Skips device validation and passes no callback, so the stop result is discarded. Only
        /// the helper's own outcome is awaited.
        /// </summary>
        public async Task StopWithNoReturnAndValidations(string deviceSerialNumber)
        {
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                    () => this._baseDeflectionImplementer.StopBaseDeflection(deviceSerialNumber),
                    null,
                    15000);
        }

        /// <summary>
        /// Copies XPosition and YPosition into the X and Y properties of a new presentation args
        /// object, then raises the event through Execute.OnUIThread so handlers run on the UI
        /// thread.
        /// </summary>
        private void OnBaseDeflectionManagerBaseDeflectionUpdate(object sender, GarroDex.Interfaces.BaseDeflectionUpdateEventArgs args)
        {
            Execute.OnUIThread(
                () =>
                    {
                        this.BaseDeflectionUpdate?.Invoke(this, new BaseDeflectionUpdateEventArgs(args.XPosition, args.YPosition, args.InRange, args.InSpec));
                    });
        }

        private void OnBaseDeflectionManagerBaseDeflectionPointTaken(object sender, GarroDex.Interfaces.BaseDeflectionPointTakenEventArgs args)
        {
            // Forwards only the ButtonClicked value and raises the event on the UI thread.
            Execute.OnUIThread(
                () =>
                    {
                        this.BaseDeflectionPointTaken?.Invoke(this, new BaseDeflectionPointTakenEventArgs(args.ButtonClicked));
                    });
        }

        /// <summary>
        /// Handlers are detached before the reference is nulled, so the implementer no longer holds
        /// this instance. A second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this._disposed)
            {
                return;
            }

            this._disposed = true;
            this._baseDeflectionImplementer.BaseDeflectionPointTaken -= this.OnBaseDeflectionManagerBaseDeflectionPointTaken;
            this._baseDeflectionImplementer.BaseDeflectionUpdate -= this.OnBaseDeflectionManagerBaseDeflectionUpdate;
            this._baseDeflectionImplementer = null;
            this._deviceManager = null;
        }
    }
}
