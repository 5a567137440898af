/*
 * Wraps a per-device level implementer that is created from the device manager's serial number.
 * Start and Stop go through a timed helper and report the routine's result. Level updates from the
 * implementer are re-raised on the UI thread as this layer's own LevelUpdateEventArgs. The
 * constructor subscribes to the implementer's event, and Dispose unsubscribes and drops both
 * references, so Dispose must be the last call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Helpers;

namespace GarroDex.Presentation.Services
{
    [ExcludeFromCodeCoverage]
    public class LevelManager : ILevelManager, IDisposable
    {
        /// <summary>
        /// The implementer is bound to the serial number the device manager holds at construction,
        /// while Start and Stop take their serial number per call.
        /// </summary>
        public LevelManager(IDeviceManager deviceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _deviceManager = deviceManager;
            _levelImplementer = garroDexInterfaceFactory.CreateILevelManager(_deviceManager.DeviceSerialNumber);
            _levelImplementer.LevelUpdate += OnLevelManagerLevelUpdate;
        }

        public event EventHandler<LevelUpdateEventArgs> LevelUpdate;

        public async Task<bool> Start(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
            // This starts false, so false comes back if the result callback never runs.
            var operationResult = false;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                    () => _levelImplementer.StartLevelRoutine(deviceSerialNumber),
                    result => { operationResult = result; },
                    15000
                )
            )
            {
                // When the helper reports false, false is returned without reading
                // operationResult.
                return false;
            }

            return operationResult;
        }

        public async Task<bool> Stop(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);
            var operationResult = false;

            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                    () => _levelImplementer.StopLevelRoutine(deviceSerialNumber),
                    result => { operationResult = result; },
                    15000
                )
            )
            {
                return false;
            }

            return operationResult;
        }

        /// <summary>
        /// Skips device validation and passes no result callback, so the routine's outcome is
        /// discarded.
        /// </summary>
        public async Task StopWithNoReturnAndValidations(string deviceSerialNumber)
        {
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => _levelImplementer.StopLevelRoutine(deviceSerialNumber),
                null,
                15000
            );
        }

        private void OnLevelManagerLevelUpdate(object sender, GarroDex.Interfaces.LevelUpdateEventArgs e)
        {
            // The values are copied into this layer's own args type, and ?. skips raising the
            // event when no handler is attached.
            Execute.OnUIThread(() => LevelUpdate?.Invoke(this, new LevelUpdateEventArgs(e.AngleX, e.AngleY, e.ColorError)));
        }

        // Dispose
        bool Disposed { get; set; }

        public void Dispose()
        {
            // This guard makes repeated Dispose calls no-ops.
            if (Disposed)
            {
                return;
            }

            Disposed = true;

            // Unsubscribing must happen before the field is nulled; in the reverse order this line
            // would dereference null.
            _levelImplementer.LevelUpdate -= OnLevelManagerLevelUpdate;
            _levelImplementer = null;
            _deviceManager = null;
        }

        private IDeviceManager _deviceManager;
        private GarroDex.Interfaces.ILevelManager _levelImplementer;
    }
}
