/*
 * Wraps the selected arm's 8-Axis in a task-based service for the screens. Most driver calls run
 * inside Run, which hands them to AsyncTaskHelper, and those that report success as a bool go
 * through Check, which turns false into an exception. The EightAxis property caches the axis for
 * the current arm and subscribes to that arm's disconnection event; a disconnection clears the
 * cache, so the next access fetches the axis again. Position updates flow from the axis event
 * through OnEightAxisUpdate into PositionUpdated once EnableExternalAxisUpdatesAsync has turned
 * them on, and the helpers at the end convert between WPF vectors and the driver's point and
 * vector types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using GarroDex.Interfaces;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Services;

namespace GarroDex.Presentation.EightAxis
{
    /// <summary>
    /// The 8-Axis of the selected arm, through the driver (IGarroDex.GetEightAxis). Each call runs
    /// off the UI thread with the usual time limit; a call the driver refuses throws with the
    /// name of the operation.
    /// </summary>
    public class EightAxisApplicationService : IEightAxisApplicationService
    {
        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Cached axis of _device; null before first use and after a disconnection, either of which
        /// makes the EightAxis property fetch it again.
        /// </summary>
        private IVelnonorEightAxis _eightAxis;
        /// <summary>
        /// The arm whose disconnection event is subscribed; it is compared by reference to notice
        /// that another arm was selected.
        /// </summary>
        private IGarroDex _device;

        public EightAxisApplicationService(IDeviceManager deviceManager)
        {
            _deviceManager = deviceManager;
        }

        public event EventHandler<PositionUpdateEventArgs> PositionUpdated;

        public event EventHandler Disconnected;

        public string DeviceSerialNumber => _deviceManager.DeviceSerialNumber;

        public async Task<bool> IsLaserLineProbeEnabled()
        {
            // The driver answers with a number here; any non-zero value counts as enabled.
            return await Run(() => Device.IsLaserLineProbeEnabled()) != 0;
        }

        public Task<bool> EnableLaserLineProbe(bool enabled)
        {
            return Run(() => Device.EnableLaserLineProbe(enabled));
        }

        /// <summary>
        /// The probe the arm has active, or null when none is.
        /// </summary>
        public Task<ProbeDto> GetActiveProbe()
        {
            return Run(() =>
            {
                var probe = Device.GetProbe();
                // The last flag is true only when the driver probe has an active compensation; the
                // second is true only for the hard probe model.
                return probe == null
                    ? null
                    : new ProbeDto(probe.ProbeName, probe.ProbeModel == VelnonorProbeModel.HardProbe, probe.IsActive, probe.ActiveCompensation != null);
            });
        }

        public Task<string> GetSerialNumber()
        {
            return Run(() => EightAxis.SerialNumber);
        }

        public Task<string> GetFirmwareVersion()
        {
            return Run(() => EightAxis.FirmwareVersion);
        }

        public Task<float> GetAccuracySpec()
        {
            return Run(() => EightAxis.AccuracySpec);
        }

        public Task<bool> IsAvailableAsync()
        {
            // The && short-circuits, so with no arm selected the result is false rather than the
            // exception the Device property would throw.
            return Run(() => _deviceManager.Device != null && Device.IsEightAxisCapable());
        }

        public Task<bool> IsEnabledAsync()
        {
            return Run(() => Device.IsEightAxisEnabled());
        }

        public async Task EnableAsync(bool value)
        {
            // A false from the driver becomes an InvalidOperationException naming this method, as
            // in every method that calls Check.
            Check(await Run(() => Device.EnableEightAxis(value)), nameof(EnableAsync));
        }

        public async Task EnableTransformationAsync(bool value)
        {
            Check(await Run(() => EightAxis.EnableTransformation(value)), nameof(EnableTransformationAsync));
        }

        /// <summary>
        /// While updates are on, each 8-Axis update is raised as PositionUpdated.
        /// </summary>
        public async Task EnableExternalAxisUpdatesAsync(bool value)
        {
            // Reading the property once keeps the subscription and EnableUpdates on the same axis
            // object; it may fetch a new axis if the arm changed.
            var eightAxis = EightAxis;
            // Removing first means that repeated calls with true still leave one handler attached.
            eightAxis.VelnonorEightAxisUpdate -= OnEightAxisUpdate;
            if (value)
            {
                eightAxis.VelnonorEightAxisUpdate += OnEightAxisUpdate;
            }

            // The handler is changed before the driver is told, so with false no update reaches
            // PositionUpdated even if the driver call fails, and with true the first update is
            // already handled.
            Check(await Run(() => eightAxis.EnableUpdates(value)), nameof(EnableExternalAxisUpdatesAsync));
        }

        /// <summary>
        /// Makes the compensation the one the axis applies.
        /// </summary>
        public async Task SetCompensationAsync(CompensationDto compensation)
        {
            // The conversion runs on the calling thread and only SetParameters goes through Run;
            // the driver parameters take the radial, vertical and tangential errors in that order.
            var parameters = new VelnonorEightAxisParameters(ToPoint(compensation.Center), ToVector(compensation.Normal),
                compensation.RadialError, compensation.VerticalError, compensation.TangentialError,
                compensation.TimeStamp, compensation.IsValid);
            Check(await Run(() => EightAxis.SetParameters(parameters)), nameof(SetCompensationAsync));
        }

        /// <summary>
        /// Adds the compensation to the axis log.
        /// </summary>
        public async Task SaveCompensationAsync(CompensationDto compensation)
        {
            // The same values as the parameters in SetCompensationAsync, plus the Id that
            // GetCompensationsAsync reads back from the log.
            var logEntry = new VelnonorEightAxisCompensation(ToPoint(compensation.Center), ToVector(compensation.Normal),
                compensation.RadialError, compensation.VerticalError, compensation.TangentialError,
                compensation.TimeStamp, compensation.IsValid, compensation.Id);
            Check(await Run(() => EightAxis.AddCompensation(logEntry)), nameof(SaveCompensationAsync));
        }

        public Task<CompensationDto> GetActiveCompensationAsync()
        {
            return Run(() =>
            {
                var parameters = EightAxis.GetParameters();
                // The active parameters carry no log id, so 0 is passed; the CompensationDto
                // constructor takes the vertical error before the radial one.
                return new CompensationDto(0, parameters.IsValid, parameters.CompensationDate, ToVector(parameters.Centroid),
                    ToVector(parameters.Normal), parameters.VerticalError, parameters.RadialError, parameters.TangentialError);
            });
        }

        public Task<IEnumerable<CompensationDto>> GetCompensationsAsync()
        {
            // A null log gives an empty result; ToList makes the conversion happen inside Run
            // rather than when the caller enumerates.
            return Run(() => (EightAxis.GetLog() ?? new List<VelnonorEightAxisCompensation>())
                .Select(x => new CompensationDto(x.Id, x.IsValid, x.CompensationDate, ToVector(x.Centroid), ToVector(x.Normal),
                    x.VerticalError, x.RadialError, x.TangentialError))
                .ToList()
                .AsEnumerable());
        }

        public async Task DeleteCompensationAsync(int id)
        {
            Check(await Run(() => EightAxis.DeleteCompensation(id)), nameof(DeleteCompensationAsync));
        }

        /// <summary>
        /// All driver access reads the arm through this property, so with no arm selected it throws
        /// instead of dereferencing null.
        /// </summary>
        private IGarroDex Device => _deviceManager.Device ?? throw new InvalidOperationException("No arm is selected.");

        /// <summary>
        /// The 8-Axis of the selected arm; a new arm gets its axis and the disconnection watch anew.
        /// </summary>
        private IVelnonorEightAxis EightAxis
        {
            get
            {
                var device = Device;
                // Fetches again when another arm instance is selected or when a disconnection has
                // cleared the cached axis.
                if (!ReferenceEquals(device, _device) || _eightAxis == null)
                {
                    if (_device != null)
                    {
                        // Detaching first stops the previous arm from clearing the new arm's axis,
                        // and keeps a resubscription on the same arm from attaching the handler
                        // twice.
                        _device.EightAxisDisconnected -= OnEightAxisDisconnected;
                    }

                    _device = device;
                    _device.EightAxisDisconnected += OnEightAxisDisconnected;
                    // If GetEightAxis returns null, _device is already subscribed but _eightAxis
                    // stays null, so the next access tries again.
                    _eightAxis = device.GetEightAxis() ?? throw new InvalidOperationException($"The arm has no {Constants.ProductName}.");
                }

                return _eightAxis;
            }
        }

        private void OnEightAxisUpdate(object sender, VelnonorEightAxisUpdateEventArgs e)
        {
            var update = e.VelnonorEightAxisUpdate;
            // Copies the position, buttons and 8-Axis angle into the screen's event arguments,
            // raised on whichever thread the driver raises its event.
            PositionUpdated?.Invoke(this, new PositionUpdateEventArgs(update.X, update.Y, update.Z, update.Buttons, update.EightAxisAngle));
        }

        private void OnEightAxisDisconnected(object sender, VelnonorEightAxisDisconnectedEventArgs e)
        {
            // Clearing the cache makes the next EightAxis access fetch the axis anew.
            _eightAxis = null;
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        private static Task<TResult> Run<TResult>(Func<TResult> call)
        {
            // No timeout is passed, so AsyncTaskHelper's default limit applies, unlike the 15 s
            // limit passed in the Bluetooth port selector.
            return AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(call);
        }

        private static void Check(bool succeeded, string operation)
        {
            if (!succeeded)
            {
                // The message is the product name, then the operation: a refused EnableAsync gives
                // "<product name>: EnableAsync failed."
                throw new InvalidOperationException($"{Constants.ProductName}: {operation} failed.");
            }
        }

        private static VelnonorPoint3D ToPoint(Vector3D vector) => new VelnonorPoint3D(vector.X, vector.Y, vector.Z);

        private static VelnonorVector3D ToVector(Vector3D vector) => new VelnonorVector3D(vector.X, vector.Y, vector.Z);

        private static Vector3D ToVector(VelnonorPoint3D point) => new Vector3D(point.X, point.Y, point.Z);

        /// <summary>
        /// The driver's vector holds its components as I, J, K; they map to X, Y, Z in that order.
        /// </summary>
        private static Vector3D ToVector(VelnonorVector3D vector) => new Vector3D(vector.I, vector.J, vector.K);
    }
}
