using GarroDex.Presentation.Helpers;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Caliburn.Micro;

[assembly: SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~P:GarroDex.Presentation.Services.TiltManager.TiltUpdate")]

namespace GarroDex.Presentation.Services
{
    [ExcludeFromCodeCoverage]
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming", Scope = "member", Target = "~P:GarroDex.Presentation.Services.TiltManager.TiltUpdate")]
    public class TiltManager : ITiltManager, IDisposable
    {
        #region Fields
        private IDeviceManager _deviceManager;
        private GarroDex.Interfaces.ITiltManager _tiltImplementer;
        #endregion Fields

        #region Events

        /// <summary>
        /// Event raised when the tilt state is updated
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Resharper disable once InconsistentNaming")]
        public event EventHandler<TiltUpdateEventArgs> TiltUpdate;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TiltManager"/> class.
        /// </summary>
        /// <param name="deviceManager">The device information used to run the tilt check.</param>
        /// <exception cref="GarroDexNetLoadFailedException"></exception>
        public TiltManager(IDeviceManager deviceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _deviceManager = deviceManager;

            // The SDK tilt instance is bound to the serial number known at construction. Later
            // calls pass a serial number, but they always act on this same instance.
            _tiltImplementer = garroDexInterfaceFactory.CreateITiltManager(_deviceManager.DeviceSerialNumber);
            // This handler is never removed, so the SDK instance keeps a reference to this object
            // even after Dispose.
            _tiltImplementer.TiltUpdate += OnTiltManagerTiltUpdate;
        }

        #endregion

        #region Public methods

        /// <inheritdoc/>
        public async Task<bool> Start(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            bool operationResult = false;
            const int TIMEOUT = 15000;
            // A timeout returns false instead of throwing, unlike the spat and sphere managers.
            // Callers need to check the returned bool.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _tiltImplementer.StartTiltRoutine(deviceSerialNumber),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT))
            {
                // Something went wrong while starting the tilt check. 
                return false;
            }

            return operationResult;
        }

        /// <inheritdoc/>
        public async Task StopWithNoReturnAndValidations(string deviceSerialNumber)
        {
            // No device validation and no result check are done here, so it can be called while
            // the device is disconnected, and failures and timeouts are silently ignored.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _tiltImplementer.StopTiltRoutine(deviceSerialNumber),                
                null, 15000);

        }

        /// <inheritdoc/>
        public async Task<bool> Stop(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            bool operationResult = false;
            const int TIMEOUT = 15000;
            // False covers both a timeout and a refusal from the SDK, so callers cannot tell them
            // apart.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _tiltImplementer.StopTiltRoutine(deviceSerialNumber),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT))
            {
                // Something went wrong while stopping the tilt check.
                return false;
            }

            return operationResult;
        }

        /// <inheritdoc/>
        public async Task<bool> Reset(string deviceSerialNumber)
        {
            _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            bool operationResult = false;
            const int TIMEOUT = 15000;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _tiltImplementer.ResetTiltRoutine(deviceSerialNumber),
                    result =>
                    {
                        operationResult = result;
                    }, TIMEOUT))
            {
                // Something went wrong while resetting the tilt check.
                return false;
            }

            return operationResult;
        }

        #endregion
        /// <summary>
        /// Event triggered by the <see cref="_tiltImplementer" /> when the tilt data is updated. 
        /// This will translate the data to a <see cref="TiltUpdateEventArgs"/> so the presentation layer can show the tilt status.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="args">Event arguments.</param>
        private void OnTiltManagerTiltUpdate(object sender, GarroDex.Interfaces.TiltUpdateEventArgs args) => Execute.OnUIThread(() => TiltUpdate?.Invoke(this, new TiltUpdateEventArgs(args.AngleX, args.AngleY, args.InRange)));

        #region IDisposable Methods

        private bool _disposed;

        /// <summary>
        /// Only drops the references. Any later call fails with a NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _deviceManager = null;
            _tiltImplementer = null;
        }
        #endregion        
    }

    /// <summary>
    /// Event args used by the <see cref="TiltManager.TiltUpdate"/> event.
    /// </summary>
    /// <seealso cref="EventArgs" />
    public class TiltUpdateEventArgs : EventArgs
    {
        #region Public Properties

        /// <summary>
        /// Gets the tilt angle for axis X.
        /// </summary>
        /// <value>
        /// The angle x.
        /// </value>
        public double AngleX { get; private set; }

        /// <summary>
        /// Gets the tilt angle for axis Y.
        /// </summary>
        /// <value>
        /// The angle y.
        /// </value>
        public double AngleY { get; private set; }

        /// <summary>
        /// Gets the flag to indicate if the tilt value is in range.
        /// </summary>
        /// <value>
        /// The flag that is in range.
        /// </value>
        public bool InRange { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TiltUpdateEventArgs"/> class.
        /// </summary>
        /// <param name="angleX">The angle for axis X.</param>
        /// <param name="angleY">The angle for axis Y.</param>
        /// <param name="inRange">Flag to indicate if the tilt values are in range.</param>
        public TiltUpdateEventArgs(double angleX, double angleY, bool inRange = false)
        {
            AngleX = angleX;
            AngleY = angleY;
            // Defaults to false when not given, so a caller that leaves it out reports the tilt as
            // out of range.
            InRange = inRange;
        }

        #endregion
    }
}
