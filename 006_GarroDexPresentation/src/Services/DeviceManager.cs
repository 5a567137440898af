/*
 * Keeps track of one selected arm device, reached through the ATL service manager, and exposes its
 * operations to the presentation layer. SelectDevice discovers serials, fetches the device and
 * reads its support level and connection type. It then turns on reference encoders and button
 * updates and raises DeviceSelected; the unselect methods reverse those settings and clear the
 * state. Device notifications reach this class through the subscriptions made in the Device setter
 * and are re-raised with Post on the SynchronizationContext captured at construction. ATL connect
 * and disconnect notifications decide when the selected device is lost or restored. Most
 * configuration and temperature calls validate the selection and run the device call through
 * AsyncTaskHelper.ExecuteTaskWithTimeOut, throwing exceptions with resource messages on failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.DataModels.Arm;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.StateMachines;
using GarroDex.Presentation.StateMachines.Machines;
using ArmCompensationSupport = GarroDex.Interfaces.ArmCompensationSupport;
using FlipAxisMode = GarroDex.Presentation.Interfaces.FlipAxisMode;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Holds at most one selected device. HasDeviceLoaded and DeviceSerialNumber survive a
    /// disconnect, while Device and IsDeviceConnected follow the live connection, so a reconnect by
    /// the same serial restores the selection without the caller selecting again. Every outward
    /// event is posted to the captured synchronization context rather than raised on the thread
    /// that delivered the device notification.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceManager : IDeviceManager, IDisposable
    {
        /// <summary>
        /// Supplies the device-level manager. Its GarroDexConnected and GarroDexDisconnected events
        /// are subscribed in the constructor and released in Dispose, and its connection is opened
        /// lazily before each discovery call that needs it.
        /// </summary>
        private readonly IAtlServiceManager _atlServiceManager;
        /// <summary>
        /// Taken from the constructing thread. Every event in this class is raised through Post on
        /// this context, so handlers run later on that context and never inside the device callback
        /// itself.
        /// </summary>
        private readonly SynchronizationContext _synchronizationContext;
        /// <summary>
        /// Used only to decide whether an Ethernet-type connection actually goes through a WiFi
        /// host adapter that is up and lists the device.
        /// </summary>
        private readonly INetworkConfigurationManager _networkConfigurationManager;

        /// <summary>
        /// Logger scoped to this type. Failures are written here before the matching exception with
        /// a resource message is thrown, so the log keeps the serial number that the user-facing
        /// message may not include.
        /// </summary>
        private readonly Serilog.ILogger _logger;


        /// <summary>
        /// Snapshot of the device's reference-encoder setting, taken just before selection or
        /// restoration forces it on. Both unselect methods write this value back, so the device
        /// returns to the setting it had before it was selected.
        /// </summary>
        private bool _previousEnableReferenceEncodersValue;

        /// <summary>
        /// Event raised when a device is successfully set
        /// </summary>
        public event EventHandler<EventArgs<string>> DeviceSelected;

        /// <summary>
        /// Event raised when a device is successfully unset
        /// </summary>
        public event EventHandler<EventArgs<string>> DeviceUnselected;

        /// <summary>
        /// Event raised when a the connection to the Selected device is lost
        /// </summary>
        public event EventHandler<EventArgs<string>> ConnectionToSelectedDeviceLost;

        /// <summary>
        /// Event raised when a the connection to the Selected device is restored
        /// </summary>
        public event EventHandler<EventArgs<string>> ConnectionToSelectedDeviceRestored;

        /// <summary>
        /// Event raised when a device is connected
        /// </summary>
        public event EventHandler<EventArgs<string>> DeviceConnected;

        /// <summary>
        /// Event raised when a device is disconnected
        /// </summary>
        public event EventHandler<EventArgs<string>> DeviceDisconnected;

        /// <summary>
        /// Event raised for each GarroDex Update message received by the device
        /// </summary>
        public event EventHandler<EventArgs<IGarroDexUpdate>> GarroDexUpdate;

        /// <summary>
        /// Event raised when ActiveProbe Changed
        /// </summary>
        public event EventHandler<EventArgs<string>> ActiveProbeChanged;

        /// <summary>
        /// Event raised when IProbe is connected
        /// </summary>
        public event EventHandler<EventArgs<string>> ProbeConnected;

        /// <summary>
        /// Event raised when IProbe is disconnected
        /// </summary>
        public event EventHandler<EventArgs<string>> ProbeDisconnected;

        /// <summary>
        /// Event raised when LLP is connected
        /// </summary>
        public event EventHandler<EventArgs<string>> LaserLineProbeConnected;

        /// <summary>
        /// Event raised when LLP is disconnected
        /// </summary>
        public event EventHandler<EventArgs<string>> LaserLineProbeDisconnected;

        /// <summary>
        /// Event raised when the Green or Red buttons are pressed
        /// </summary>
        public event EventHandler<ArmButtonEventArgs> DeviceButtonPressed;

        /// <summary>
        /// Event raised when the Green or Red buttons are pressed and hold for a specific interval
        /// </summary>
        public event EventHandler<ArmButtonEventArgs> DeviceButtonPressAndHold;

        /// <summary>
        /// Only one device can be handled at a time currently.
        /// </summary>
        public IGarroDex Device
        {
            // Null when no device is selected, and also while the selected one is disconnected;
            // HasDeviceLoaded tells these two cases apart.
            get => _device;
            // Assigning through this setter keeps event subscriptions balanced. Handlers are
            // detached from the old instance before the new one is stored and attached to it.
            // Setting null therefore detaches everything, and reassigning the same instance still
            // leaves exactly one subscription per event.
            private set
            {
                // This must run before the field is overwritten; otherwise the replaced device
                // would keep invoking these handlers and its events would still be relayed.
                if (_device != null)
                {
                    _device.ActiveProbeChanged -= OnDeviceActiveProbeChanged;
                    _device.IProbeConnected -= OnDeviceProbeConnected;
                    _device.IProbeDisconnected -= OnDeviceProbeDisconnected;
                    _device.LaserLineProbeConnected -= OnDeviceLaserLineProbeConnected;
                    _device.LaserLineProbeDisconnected -= OnDeviceLaserLineProbeDisconnected;
                    _device.LaserLineProbeAttached -= OnDeviceLaserLineProbeAttached;
                    _device.LaserLineProbeDetached -= OnDeviceLaserLineProbeDetached;
                    _device.GarroDexButtonStateChanged -= OnDeviceGarroDexButtonStateChanged;
                    _device.GarroDexUpdate -= OnDeviceGarroDexUpdate;
                }

                _device = value;

                if (_device != null)
                {
                    // Attach and detach notifications are wired to handlers that raise the same
                    // outward LaserLineProbeConnected and LaserLineProbeDisconnected events as the
                    // connect and disconnect notifications, so listeners see one pair of events
                    // for both kinds of change.
                    _device.ActiveProbeChanged += OnDeviceActiveProbeChanged;
                    _device.IProbeConnected += OnDeviceProbeConnected;
                    _device.IProbeDisconnected += OnDeviceProbeDisconnected;
                    _device.LaserLineProbeConnected += OnDeviceLaserLineProbeConnected;
                    _device.LaserLineProbeDisconnected += OnDeviceLaserLineProbeDisconnected;
                    _device.LaserLineProbeAttached += OnDeviceLaserLineProbeAttached;
                    _device.LaserLineProbeDetached += OnDeviceLaserLineProbeDetached;
                    _device.GarroDexButtonStateChanged += OnDeviceGarroDexButtonStateChanged;
                    _device.GarroDexUpdate += OnDeviceGarroDexUpdate;
                }
            }
        }

        /// <summary>
        /// Retrieves the number of encoders from the current device loaded. 
        /// </summary>
        /// <returns>The number of encoders or -1 in case there is no device loaded or the device is disconnected.</returns>
        public int DeviceNumberOfEncoders => Device == null ? -1 : Device.EncoderCount;

        /// <summary>
        /// True if a device is connected and was loaded in the manager.
        /// </summary>
        public bool HasDeviceLoaded { get; private set; }

        /// <summary>
        /// Current loaded device serial number.
        /// </summary>
        public string DeviceSerialNumber { get; private set; }

        /// <summary>
        /// True if the device is connected.
        /// </summary>
        public bool IsDeviceConnected { get; private set; }

        /// <summary>
        /// True if the device supports IProbes.
        /// </summary>
        public bool IsDeviceIProbeCapable => Device != null && Device.IsIProbeCapable;

        /// <summary>
        /// The device type.
        /// </summary>
        public GarroDexModel DeviceType => Device?.ArmModel ?? GarroDexModel.Unsupported;

        /// <summary>
        /// Computed from the discovery list during selection and restoration. SelectDevice resets
        /// it to None before it fetches a new device, so a failed selection does not leave the
        /// previous device's transport showing.
        /// </summary>
        public DeviceConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// Filled from GetHardwareSupportLevel during selection and restoration. A failed read
        /// aborts selection, and UnselectCurrentDeviceAsync resets the value to None.
        /// </summary>
        public HardwareSupportLevel HardwareSupportLevel { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="atlServiceManager">ATL loaded service</param>
        /// <param name="garroDexInterfaceFactory">ATL specific factory of Network Configuration for USB/WiFi/Ethernet</param>
        public DeviceManager(IAtlServiceManager atlServiceManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _atlServiceManager = atlServiceManager;
            // SynchronizationContext.Current is read here, so whichever thread constructs the
            // manager is the one that later receives every posted event.
            _synchronizationContext = SynchronizationContext.Current;
            _logger = Serilog.Log.ForContext<DeviceManager>();

            // The network manager comes from the factory once and is kept for the lifetime of this
            // instance; it is consulted only when a device reports an Ethernet-type connection.
            _networkConfigurationManager = garroDexInterfaceFactory.CreateINetworkConfigurationManager();
            // These notifications arrive for every device, not only the selected one. The handlers
            // compare serials to decide whether the selection is lost or restored, and they always
            // raise the general connect or disconnect event.
            _atlServiceManager.DeviceManager.GarroDexConnected += OnGarroDexConnected;
            _atlServiceManager.DeviceManager.GarroDexDisconnected += OnGarroDexDisconnected;

            //attach to the green button state machine
            _greenButtonContext = new DeviceButtonContext(ArmButtonType.Green);
            // Both button contexts share the same two forwarding handlers. The handlers pass the
            // event args on unchanged, so any difference between green and red comes from the
            // context that raised them.
            _greenButtonContext.ButtonPressed += ButtonPressed;
            _greenButtonContext.ButtonPressAndHold += ButtonPressAndHold;

            //attach to the red button state machine
            _redButtonContext = new DeviceButtonContext(ArmButtonType.Red);
            _redButtonContext.ButtonPressed += ButtonPressed;
            _redButtonContext.ButtonPressAndHold += ButtonPressAndHold;
        }

        /// <summary>
        /// Checks that a device is loaded, connected and matches the given serial number.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <returns>true if the device is valid, otherwise an exception is thrown</returns>
        public bool ValidateIfDeviceIsLoadedAndConnected(string deviceSerialNumber)
        {
            // The checks run in this order, so on an unloaded manager the no-device message wins
            // even if the serial also differs. The method never returns false: it either returns
            // true or throws.
            if (!HasDeviceLoaded)
            {
                throw new Exception(Resources.DeviceManager_NoDeviceLoaded);
            }

            if (!IsDeviceConnected)
            {
                throw new Exception(Resources.DeviceManager_DeviceIsDisconnected);
            }

            // deviceSerialNumber must be non-null because Equals is called on it. The comparison
            // is ordinal and case-sensitive, so the serial must match the stored one character for
            // character.
            if (!deviceSerialNumber.Equals(DeviceSerialNumber))
            {
                throw new Exception(string.Format(
                    Resources.DeviceManager_OtherDeviceIsConnected,
                    DeviceSerialNumber));
            }

            return true;
        }

        /// <summary>
        /// Retrieves the list of discovered devices in the system.
        /// </summary>
        /// <returns></returns>
        public async Task<List<Tuple<string, GarroDexConnectionType>>> GetDevicesList()
        {
            // The service connection is opened lazily, so the first discovery call may also pay
            // the cost of connecting.
            if (!_atlServiceManager.IsConnectedToDeviceManager)
            {
                await _atlServiceManager.ConnectToDeviceManagerAsync();
            }

            var listOfDevices = new List<Tuple<string, GarroDexConnectionType>>();

            // A false result from the helper is treated as failure and turned into an exception.
            // On success the callback copies the returned array into a new list, so later changes
            // to that list do not affect the source.
            var successful = await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => _atlServiceManager.DeviceManager.GetGarroDexSerialNumbers(),
                taskResult =>
                {
                    listOfDevices = taskResult.ToList();
                });

            if (!successful)
            {
                _logger.Error("Could not get connected devices list.");
                throw new Exception(Resources.GetDevicesList_Error);
            }

            // With no devices present this returns an empty list rather than null.
            return listOfDevices ?? new List<Tuple<string, GarroDexConnectionType>>();
        }

        /// <summary>
        /// Selects a device to be active (in all communications)
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number (optional)</param>
        /// <returns>true if succeeded</returns>
        public async Task<bool> SelectDevice(string deviceSerialNumber)
        {
            // The serial may be null or empty here, meaning the first discovered device is chosen
            // further down.
            _logger.Information("Select device " + deviceSerialNumber + ".");
            // Reselection is refused while a device is loaded. The call succeeds only when the
            // requested serial equals the loaded one; an empty serial or a different serial
            // returns false without touching state, so callers unselect first to switch devices.
            if (HasDeviceLoaded)
            {
                //already configured
                return !string.IsNullOrEmpty(deviceSerialNumber) &&
                       deviceSerialNumber.Equals(DeviceSerialNumber);
            }

            // As in GetDevicesList, the service connection is opened on demand before discovery is
            // attempted.
            if (!_atlServiceManager.IsConnectedToDeviceManager)
            {
                await _atlServiceManager.ConnectToDeviceManagerAsync();
            }

            // Starts as an empty array, so if discovery does not complete the checks below see no
            // devices rather than a null reference.
            var listOfDevices = Array.Empty<Tuple<string, GarroDexConnectionType>>();
            // The helper's result is not checked here. A failed discovery leaves the empty array,
            // so an explicit serial then fails the membership check and throws, while an empty
            // serial makes the method return false.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => _atlServiceManager.DeviceManager.GetGarroDexSerialNumbers(),
                taskResult =>
                {
                    listOfDevices = taskResult;
                });

            // With no serial given, the first discovered device is chosen. For example, a
            // discovery result with two entries selects the first entry's serial, while an empty
            // or null result returns false without throwing.
            if (string.IsNullOrEmpty(deviceSerialNumber))
            {
                if (listOfDevices == null)
                {
                    return false;
                }

                deviceSerialNumber = listOfDevices.FirstOrDefault()?.Item1;
                if (string.IsNullOrEmpty(deviceSerialNumber))
                {
                    return false;
                }
            }
            else if (!listOfDevices.Any(x => x.Item1.Equals(deviceSerialNumber)))
            {
                // Reached when an explicit serial is absent from the discovery list. Item1 must
                // equal the requested serial exactly, so a serial that differs only by letter case
                // is reported as not found.
                _logger.Error("The device is not available (" + deviceSerialNumber + ").");
                throw new Exception(string.Format(
                    Resources.MessageBox_OperationConnectToDevice_DeviceNotFound,
                    deviceSerialNumber));
            }

            // Device is cleared first, so a failed GetGarroDex below leaves it null and the serial
            // check that follows catches it.
            Device = null;
            // The connection type is cleared together with the device, so an exception thrown
            // below does not leave the previous device's transport in place.
            ConnectionType = DeviceConnectionType.None;

            // The callback stores the fetched device through the setter, which attaches all device
            // handlers immediately, before the device has been checked.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => _atlServiceManager.DeviceManager.GetGarroDex(deviceSerialNumber),
                taskResult =>
                {
                    Device = taskResult;
                });

            // A device with an empty serial is treated the same as no device. Device is set back
            // to null so the setter detaches the handlers that were just attached.
            if (string.IsNullOrEmpty(Device?.SerialNumber))
            {
                _logger.Error("Could not connect to device " + deviceSerialNumber + ".");
                Device = null;
                throw new Exception(string.Format(
                    Resources.ConnectToDevice_ErroConnecting,
                    deviceSerialNumber));
            }

            // The support level is read before any state flag is set, so a failure here leaves the
            // manager exactly as unselected.
            var hardwareSupportResult = await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => Device.GetHardwareSupportLevel(),
                taskResult =>
                {
                    HardwareSupportLevel = taskResult;
                });

            // Failing to read the support level also aborts selection with Device cleared.
            // HasDeviceLoaded stays false, so the caller can simply try SelectDevice again.
            if (!hardwareSupportResult)
            {
                _logger.Error("Could not get device " + deviceSerialNumber + " hardware support level.");
                Device = null;
                throw new Exception(string.Format(
                    Resources.ConnectToDevice_ErroConnecting,
                    deviceSerialNumber));
            }

            // A fresh token is passed on every selection; it comes from the tick counter through
            // CalculateLookupTableToken, so consecutive selections pass different values.
            Device.CheckLookupTable(CalculateLookupTableToken());

            // GetConnectionType uses Single, which holds here because the serial was either taken
            // from the discovery list or checked against it above.
            ConnectionType = GetConnectionType(deviceSerialNumber, listOfDevices, _networkConfigurationManager);

            // The state flags are set only after every fetch has succeeded, so any exception above
            // leaves HasDeviceLoaded false.
            DeviceSerialNumber = deviceSerialNumber;
            HasDeviceLoaded = true;
            IsDeviceConnected = true;

            //Capture current encoders enable/disable state
            _previousEnableReferenceEncodersValue = Device.ReferenceEncodersEnabled;

            //Always enable reference encoders
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => Device.EnableReferenceEncoders(true));

            //Always enable Arm Button State
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => Device.EnableArmButtonStateUpdates(true));

            // Copying the event to a local avoids a race with unsubscription between the null
            // check and the call. The posted callback reads DeviceSerialNumber when it runs on the
            // context, not at the moment it is posted.
            var handler = DeviceSelected;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(DeviceSerialNumber)),
                    this);
            }

            // True is returned once state is set; the two enable calls above are awaited, but
            // their results do not affect the return value.
            return true;
        }

        /// <summary>
        /// Calculates a new token to refresh the lookup table in case it needs to be fetched.
        /// This is used because of Wifi, where the lookup table can't be loaded completely via wifi, only when connected via USB.
        /// So, if the user connect via wifi and lost connection wifi, will never be able to communicate with the device because of the lookup table given.
        /// </summary>
        /// <returns>Token number</returns>
        private static int CalculateLookupTableToken()
        {
            // The tick counter changes between calls, which is what makes each token differ; the
            // steps below swap its two 16-bit halves.
            var tickCount = Environment.TickCount;
            // Keeps the low 16 bits of the tick count; they become the upper half of the token.
            var topTenBits = (uint) (tickCount & 0xFFFF);
            // The cast applies before the shift, so the shift is unsigned and brings the high 16
            // bits down without sign extension; for example, a tick count of -1 (0xFFFFFFFF) gives
            // 0xFFFF here.
            var bottomSixBits = (uint) tickCount >> 16;
            // Recombines the halves swapped: a tick count of 0x00012345 gives 0x23450001. Any low
            // half at or above 0x8000 lands in the sign bit, so the token can be negative.
            return (int) (topTenBits << 16) | (int) bottomSixBits;
        }

        /// <summary>
        /// Enables events for the already selected device (in all communications)
        /// </summary>
        /// <returns>true if succeeded</returns>
        public async Task<bool> RestoreSelectedDevice()
        {
            // Without a loaded selection there is nothing to restore; a connecting device that is
            // not selected is only reported through DeviceConnected.
            if (!HasDeviceLoaded)
            {
                return false;
            }

            // Still connected means no disconnect happened since selection, so nothing is fetched
            // again and no Restored event is raised.
            if (IsDeviceConnected)
            {
                return true;
            }

            // The device is fetched again by the remembered serial. If the call does not complete,
            // Device keeps its current value, which is null after a disconnect, and false is
            // returned with IsDeviceConnected still false.
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => _atlServiceManager.DeviceManager.GetGarroDex(DeviceSerialNumber),
                taskResult =>
                {
                    Device = taskResult;
                });

            if (!result)
            {
                return false;
            }

            // The support level is read again because the reconnected device instance may report a
            // different level.
            var hardwareSupportResult = await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => Device.GetHardwareSupportLevel(),
                taskResult =>
                {
                    HardwareSupportLevel = taskResult;
                });

            // Returning here keeps the fetched device assigned, so its events keep flowing while
            // IsDeviceConnected stays false until a later restoration succeeds.
            if (!hardwareSupportResult)
            {
                _logger.Warning("Could not get device " + DeviceSerialNumber + " hardware support level.");
                return false;
            }

            // The connection type is recomputed inside the callback, so if discovery does not
            // complete the previous ConnectionType is kept, even though the transport may have
            // changed.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => _atlServiceManager.DeviceManager.GetGarroDexSerialNumbers(),
                taskResult =>
                {
                    ConnectionType = GetConnectionType(
                        DeviceSerialNumber,
                        taskResult,
                        _networkConfigurationManager);
                });

            // This check also covers a fetch that completed but returned no device or a device
            // without a serial.
            if (string.IsNullOrEmpty(Device?.SerialNumber))
            {
                return false;
            }

            // IsDeviceConnected is set before the Restored event is posted, so handlers that read
            // it see the device as connected.
            IsDeviceConnected = true;

            //Capture current encoders enable/disable state
            _previousEnableReferenceEncodersValue = Device.ReferenceEncodersEnabled;

            //Always enable reference encoders
            Device.EnableReferenceEncoders(true);

            // The Restored event is raised only on this path, after a disconnected selected device
            // has been fetched and checked again.
            OnConnectionToActiveDeviceRestored();

            return true;
        }

        /// <summary>
        /// Reverses a selection. It writes back the reference-encoder setting captured at
        /// selection, turns off the COG, update, laser line probe and button streams, clears every
        /// state flag, and raises DeviceUnselected. It returns false only when nothing is loaded.
        /// </summary>
        public async Task<bool> UnselectCurrentDeviceAsync()
        {
            if (!HasDeviceLoaded)
            {
                return false;
            }

            // The five device calls run inside one helper call. Its result is not checked, so
            // state is cleared and true returned even if the device does not answer.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
            {
                Device.EnableReferenceEncoders(_previousEnableReferenceEncodersValue);
                Device.EnableCogUpdates(false);
                Device.EnableGarroDexUpdates(false);
                Device.EnableLaserLineProbeUpdates(false);
                Device.EnableArmButtonStateUpdates(false);
            });

            // Clearing through the setter detaches every device handler, so no further device
            // events reach this manager after this point.
            Device = null;
            DeviceSerialNumber = string.Empty;
            IsDeviceConnected = false;
            HasDeviceLoaded = false;
            HardwareSupportLevel = HardwareSupportLevel.None;

            // The posted callback reads DeviceSerialNumber when it runs, which is the empty string
            // set above unless a new selection has happened in between.
            var handler = DeviceUnselected;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(DeviceSerialNumber)),
                    this);
            }

            return true;
        }

        /// <summary>
        /// Synchronous counterpart of UnselectCurrentDeviceAsync. It issues the same five device
        /// calls directly on the calling thread, with no timeout, and clears the same flags, but
        /// leaves HardwareSupportLevel as it was.
        /// </summary>
        public bool UnselectCurrentDevice()
        {
            if (!HasDeviceLoaded)
            {
                return false;
            }

            Device.EnableReferenceEncoders(_previousEnableReferenceEncodersValue);
            Device.EnableCogUpdates(false);
            Device.EnableGarroDexUpdates(false);
            Device.EnableLaserLineProbeUpdates(false);
            Device.EnableArmButtonStateUpdates(false);


            // As in the async variant, clearing Device through the setter is what stops device
            // events from being relayed.
            Device = null;
            DeviceSerialNumber = string.Empty;
            IsDeviceConnected = false;
            HasDeviceLoaded = false;


            var handler = DeviceUnselected;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(DeviceSerialNumber)),
                    this);
            }

            return true;
        }

        /// <summary>
        /// Validation runs first, so an unloaded, disconnected or mismatched device throws before
        /// the device is asked. isLaserScanner is passed straight through and decides which
        /// specification the device returns.
        /// </summary>
        public async Task<double> GetDeviceAccuracy(string deviceSerialNumber, bool isLaserScanner)
        {
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            // Starts at zero, but a failed read throws below, so zero is never returned as the
            // result of a failure.
            var accuracyResult = 0D;
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => Device.GetAccuracySpec(isLaserScanner),
                taskResult =>
                {
                    accuracyResult = taskResult;
                });

            if (!result)
            {
                _logger.Error("Could not load device accuracy specs");
                throw new Exception(Resources.DeviceManager_ErrorGettingAccuracy);
            }

            return accuracyResult;
        }

        /// <summary>
        /// Same pattern as GetDeviceAccuracy, but it asks for the probe specification; failures
        /// share the accuracy error message.
        /// </summary>
        public async Task<double> GetProbeAccuracy(string deviceSerialNumber, bool isLaserScanner)
        {
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            var accuracyResult = 0D;
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => Device.GetProbeSpec(isLaserScanner),
                taskResult =>
                {
                    accuracyResult = taskResult;
                });

            if (!result)
            {
                _logger.Error("Could not load device probe accuracy specs");
                throw new Exception(Resources.DeviceManager_ErrorGettingAccuracy);
            }

            return accuracyResult;
        }

        /// <summary>
        /// Enable the green and red button state almost-asynchronous calls 
        /// </summary>
        /// <returns>If succeed</returns>
        public async Task<bool> EnableArmButtonStateUpdatesAsync()
        {
            // There is no validation here, so Device must be set. operationSucceeded stays false
            // if the helper does not complete, so a timeout and a refusal by the device both
            // return false.
            var operationSucceeded = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.EnableArmButtonStateUpdates(true),
                taskResult =>
                {
                    operationSucceeded = taskResult;
                });
            return operationSucceeded;
        }

        /// <summary>
        /// Disables the green and red button state almost-asynchronous calls 
        /// </summary>
        /// <returns>If succeed</returns>
        public async Task<bool> DisableArmButtonStateUpdatesAsync()
        {
            // Same pattern as the enable call, passing false. A false return means the device
            // refused or did not answer in time, and the updates may still be on.
            var operationSucceeded = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.EnableArmButtonStateUpdates(false),
                taskResult =>
                {
                    operationSucceeded = taskResult;
                });
            return operationSucceeded;
        }

        /// <summary>
        /// Enables the GarroDex update almost-asynchronous calls 
        /// </summary>
        /// <returns>If succeed</returns>
        public async Task<bool> EnableGarroDexUpdateAsync()
        {
            // Starts the stream of update messages that OnDeviceGarroDexUpdate relays as the
            // GarroDexUpdate event. The return value is false on refusal or timeout.
            var operationSucceeded = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.EnableGarroDexUpdates(true),
                taskResult =>
                {
                    operationSucceeded = taskResult;
                });
            return operationSucceeded;
        }

        /// <summary>
        /// Disables the GarroDex update almost-asynchronous calls 
        /// </summary>
        /// <returns>If succeed</returns>
        public async Task<bool> DisableGarroDexUpdateAsync()
        {
            // Stops the stream that feeds GarroDexUpdate; the subscription on the device remains,
            // so events stop only because the device stops sending them.
            var operationSucceeded = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.EnableGarroDexUpdates(false),
                taskResult =>
                {
                    operationSucceeded = taskResult;
                });
            return operationSucceeded;
        }

        /// <summary>
        /// Same pattern for laser line probe updates. Device must be set, because nothing here
        /// checks it.
        /// </summary>
        public async Task<bool> LlpEnableScanArmUpdateAsync()
        {
            var operationSucceeded = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.EnableLaserLineProbeUpdates(true),
                taskResult =>
                {
                    operationSucceeded = taskResult;
                });
            return operationSucceeded;
        }

        /// <summary>
        /// Counterpart of LlpEnableScanArmUpdateAsync; false means refused or timed out.
        /// </summary>
        public async Task<bool> LlpDisableScanArmUpdateAsync()
        {
            var operationSucceeded = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.EnableLaserLineProbeUpdates(false),
                taskResult =>
                {
                    operationSucceeded = taskResult;
                });
            return operationSucceeded;
        }

        /// <summary>
        /// Defaults to NoSupport, which is also what is returned when the call does not complete,
        /// so a timeout reads the same as a device without compensation support.
        /// </summary>
        public async Task<ArmCompensationSupport> GetArmCompensationSupport()
        {
            ArmCompensationSupport armCompensationSupport = ArmCompensationSupport.NoSupport;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.GetArmCompensationSupport(),
                taskResult =>
                {
                    armCompensationSupport = taskResult;
                });

            return armCompensationSupport;
        }

        /// <summary>
        /// Maps the discovery entry's transport onto the presentation enum. Single throws when the
        /// serial is absent or listed twice, so callers must pass a list that contains it exactly
        /// once. Ethernet is refined into Wifi or Ethernet by looking at host adapters, and an
        /// unknown transport throws ArgumentOutOfRangeException.
        /// </summary>
        private static DeviceConnectionType GetConnectionType(string deviceSerialNumber,
            Tuple<string, GarroDexConnectionType>[] listOfDevices,
            INetworkConfigurationManager networkConfigurationManager)
        {
            var deviceConnectionType = listOfDevices.Single(x => x.Item1.Equals(deviceSerialNumber)).Item2;
            switch (deviceConnectionType)
            {
                case GarroDexConnectionType.Usb:
                    return DeviceConnectionType.Usb;
                case GarroDexConnectionType.BlueTooth:
                    return DeviceConnectionType.Bluetooth;
                case GarroDexConnectionType.Ethernet:
                    // Ethernet-type connections are reported as Wifi only when a WiFi host adapter
                    // actually lists this serial; otherwise they stay Ethernet.
                    return IsConnectedOverWifi(deviceSerialNumber, networkConfigurationManager)
                        ? DeviceConnectionType.Wifi
                        : DeviceConnectionType.Ethernet;

                case GarroDexConnectionType.Serial:
                    return DeviceConnectionType.Serial;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns true as soon as any host adapter that is up and of WiFi type lists a device with
        /// the same serial among its WiFi devices. Adapters that are down or not WiFi are skipped,
        /// and no match yields false, which the caller reads as plain Ethernet.
        /// </summary>
        private static bool IsConnectedOverWifi(string deviceSerialNumber,
            INetworkConfigurationManager networkConfigurationManager)
        {
            foreach (var hostAdapter in networkConfigurationManager.GetHostAdapterList())
            {
                if ((hostAdapter.OperationalStatus == OperationalStatus.Up) &&
                    (hostAdapter.NetworkInterfaceType == VelnonorNetworkInterfaceType.WiFi)
                   )
                {
                    if ((from networkDevice in hostAdapter.GetNetworkedDevicesList().WiFiDevices
                         where networkDevice.SerialNumber.Equals(deviceSerialNumber)
                         select networkDevice).Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Retrieve the hardware configurations from the selected device.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <returns>The configurations loaded from device</returns>
        public async Task<HardwareConfigurationModel> LoadHardwareConfigs(string deviceSerialNumber)
        {
            // Throws before touching the device if the selection is missing, disconnected or for
            // another serial.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            // FlipAxis is turned into its invariant string and parsed back as FlipAxisMode, so a
            // numeric value maps straight onto the enum bits. If parsing fails, the value stays at
            // its default of zero.
            Enum.TryParse(Device.FlipAxis.ToString(CultureInfo.InvariantCulture), out FlipAxisMode flipAxisValueConverted);

            // Stays null if the helper does not finish, which the check below treats as failure
            // even when the helper itself reports success.
            HardwareConfigurationModel returnValue = null;
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
            {
                // Called before the model is built, so the battery values read afterwards reflect
                // this call rather than an earlier reading.
                Device.UpdateBatteryInformation();
                // The model is built inside the timed call, so every device property read here
                // counts against the same timeout as the battery refresh.
                returnValue = new HardwareConfigurationModel
                {
                    ArmModel = Device.ArmModel,
                    ArmSerialNumber = Device.SerialNumber,
                    ArmFirmwareVersion = Device.FirmwareVersion,
                    ArmCalibrationDate = Device.CompensationDate,
                    TriggerMode = (Interfaces.TriggerMode) Device.TriggerMode,
                    IsStressStopsEnable = Device.StressStopsEnabled,
                    WorkingVolumeLimitEnabled = Device.WorkingVolumeLimitEnabled,
                    IsAxisFlipHorizontal = flipAxisValueConverted.HasFlag(FlipAxisMode.FlipHorizontal),
                    IsAxisFlipVertical = flipAxisValueConverted.HasFlag(FlipAxisMode.FlipVertical),
                    IsAxisSwapHorzVert = flipAxisValueConverted.HasFlag(FlipAxisMode.SwapHorzVert),
                    BackButton = (Interfaces.BackButtonConfig)Device.BackButtonMode,
                    TrackingSpeed = Device.MouseSensitivity
                };

                // Battery fields are filled only after the model exists, because
                // UpdateBatteryInformation writes into the model it is given.
                UpdateBatteryInformation(returnValue);
            });

            // Both a helper failure and a missing model raise the same loading error.
            if (!result || returnValue == null)
            {
                _logger.Error("Could not load device " + deviceSerialNumber + " hardware configurations.");
                throw new Exception(Resources.HardwareConfigUpdate_ErrorLoadingConfigurations);
            }

            return returnValue;
        }

        /// <summary>
        /// Fills the primary battery level and charging state on every model, and the secondary
        /// battery only for the five Quantum18 types. Other models get 0 and false written
        /// explicitly, so a model reused by ReloadBatteryDetails does not keep older secondary
        /// values.
        /// </summary>
        private void UpdateBatteryInformation(HardwareConfigurationModel model)
        {
            model.ArmBatteryLevel = Device.BatteryPercentageRemaining;
            // DeviceType is passed so that IsCharging applies the set of thresholds for this model
            // family.
            model.ArmBatteryIsCharging = IsCharging(DeviceType,
                Device.BatteryVoltage,
                Device.BatteryCurrent,
                Device.BatteryPercentageRemaining);

            if ((DeviceType == GarroDexModel.Quantum18_Type_10) ||
                (DeviceType == GarroDexModel.Quantum18_Type_11) ||
                (DeviceType == GarroDexModel.Quantum18_Type_13) ||
                (DeviceType == GarroDexModel.Quantum18_Type_14) ||
                (DeviceType == GarroDexModel.Quantum18_Type_12))
            {
                // The second battery uses its own voltage, current and percentage, judged with the
                // same rules as the first.
                model.SecondaryArmBatteryLevel = Device.Battery2PercentageRemaining;
                model.SecondaryArmBatteryIsCharging = IsCharging(DeviceType,
                    Device.Battery2Voltage,
                    Device.Battery2Current,
                    Device.Battery2PercentageRemaining);
            }
            else
            {
                model.SecondaryArmBatteryLevel = 0;
                model.SecondaryArmBatteryIsCharging = false;
            }
        }

        /// <summary>
        /// Applies two sets of rules. For the five Quantum18 types and ScanArm, a voltage of 17.0
        /// or more means not charging; otherwise a current above 0.1 means charging and below -0.1
        /// means not. For other models, a voltage under 10.5 means not charging and a current below
        /// -0.1 means charging. In both sets, a current within ±0.1 falls back to whether the
        /// percentage lies strictly between 0 and 100.
        /// </summary>
        private static bool IsCharging(GarroDexModel garroDexModel, double batteryVoltage, double batteryCurrent, double percentageRemaining)
        {
            if ((garroDexModel == GarroDexModel.Quantum18_Type_10) ||
                (garroDexModel == GarroDexModel.Quantum18_Type_11) ||
                (garroDexModel == GarroDexModel.Quantum18_Type_13) ||
                (garroDexModel == GarroDexModel.Quantum18_Type_14) ||
                (garroDexModel == GarroDexModel.Quantum18_Type_12) ||
                (garroDexModel == GarroDexModel.ScanArm))
            {
                // Worked example: a ScanArm at 16.4 with current 0.05 passes the voltage check and
                // both current checks, so 80 percent remaining returns true and 100 percent
                // returns false.
                if (batteryVoltage >= 17.0)
                {
                    return false;
                }

                if (batteryCurrent > 0.1)
                {
                    return true;
                }

                if (batteryCurrent < -0.1)
                {
                    return false;
                }

                // A percentage of exactly 0 or exactly 100 is reported as not charging when the
                // current gives no clear sign.
                return percentageRemaining > 0 && percentageRemaining < 100;
            }

            // For other models, the sign of the current is read the other way: 12.0 with current
            // -0.5 returns true, while 12.0 with +0.5 falls through to the percentage check.
            if (batteryVoltage < 10.5)
            {
                return false;
            }

            if (batteryCurrent < -0.1)
            {
                return true;
            }

            return percentageRemaining > 0 && percentageRemaining < 100;
        }

        /// <summary>
        /// Update the hardware configurations from the selected device.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <param name="hwConfig">The configuration to update into device.</param>
        /// <returns></returns>
        public async Task UpdateHardwareConfigs(string deviceSerialNumber, HardwareConfigurationModel hwConfig)
        {
            // Validation comes first, so no setting is sent to a wrong or disconnected device.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            //Build axis flips
            var flipAxisValue = FlipAxisMode.None;
            // The flags are ORed together, so all three true sends FlipHorizontal, FlipVertical
            // and SwapHorzVert as one integer, while all false sends None.
            if (hwConfig.IsAxisFlipHorizontal)
            {
                flipAxisValue |= FlipAxisMode.FlipHorizontal;
            }

            if (hwConfig.IsAxisFlipVertical)
            {
                flipAxisValue |= FlipAxisMode.FlipVertical;
            }

            if (hwConfig.IsAxisSwapHorzVert)
            {
                flipAxisValue |= FlipAxisMode.SwapHorzVert;
            }

            // Holds the result of the last step that ran. The steps run in order and stop at the
            // first one the device rejects, so later settings are not sent once one fails.
            var operationResult = false;
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
            {
                // The trigger mode is sent as the numeric value of Interfaces.TriggerMode, the
                // same numbering that LoadHardwareConfigs casts back from the device.
                operationResult = Device.SetTriggerMode((int) hwConfig.TriggerMode);
                if (!operationResult) return;

                // Tracking speed, flip flags and back button go out in one call, so they succeed
                // or fail together.
                operationResult = Device.SetMouseProperties(hwConfig.TrackingSpeed, (int) flipAxisValue, (int) hwConfig.BackButton);
                if (!operationResult) return;

                operationResult = Device.EnableStressStops(hwConfig.IsStressStopsEnable);
                // The working volume limit is sent only for Type_12 and Type_14; for other models
                // the stress-stop result alone decides success. _device holds the same instance as
                // Device here.
                if (_device.ArmModel == GarroDexModel.Quantum18_Type_12 || _device.ArmModel == GarroDexModel.Quantum18_Type_14)
                {
                    if (!operationResult) return;
                    operationResult = Device.EnableWorkingVolumeLimit(hwConfig.WorkingVolumeLimitEnabled);
                }
            });

            // A helper failure and a rejected step raise the same update error. Settings applied
            // before the rejected step remain on the device; nothing is rolled back.
            if (!result || !operationResult)
            {
                _logger.Error("Could not update device " + deviceSerialNumber + " hardware configurations.");
                throw new Exception(Resources.HardwareConfigUpdate_Failed);
            }
        }

        /// <summary>
        /// Reload the battery details from the selected device.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <param name="hwConfig">The configuration to fill with the new information </param>
        /// <returns>If operation succeeded</returns>
        public async Task<bool> ReloadBatteryDetails(string deviceSerialNumber, HardwareConfigurationModel hwConfig)
        {
            // Unlike the validating methods, this returns false instead of throwing when nothing
            // usable is selected, so it can be called repeatedly without exception handling.
            if (!HasDeviceLoaded || !IsDeviceConnected)
            {
                return false;
            }

            // Null or empty serials and mismatched serials are rejected here; the empty check runs
            // first, so Equals is never called on null.
            if (string.IsNullOrEmpty(deviceSerialNumber) || !deviceSerialNumber.Equals(DeviceSerialNumber))
            {
                return false;
            }

            var operationSucceeded = false;
            // Only when the device refresh succeeds is the passed model overwritten; on false the
            // caller's model keeps its previous battery values.
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.UpdateBatteryInformation(),
                taskResult =>
                {
                    operationSucceeded = taskResult;
                });
            if (!operationSucceeded)
            {
                return false;
            }

            // Writes into the caller's model in place, including the secondary battery fields,
            // which are zeroed for models without a second battery.
            UpdateBatteryInformation(hwConfig);
            return true;
        }

        /// <summary>
        /// Update the mouse change configurations from the selected device.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <param name="trackingSpeed">The Mouse tracking speed</param>
        /// <param name="isAxisFlipHorizontal">If is to mirror horizontally</param>
        /// <param name="isAxisFlipVertical">If is to mirror vertically</param>
        /// <param name="isAxisSwapHorzVert">If is to switch axis</param>
        /// <param name="backButton">What functionality will be mapped to the back button</param>
        /// <returns></returns>
        public async Task UpdateMouseProperties(string deviceSerialNumber, int trackingSpeed, bool isAxisFlipHorizontal, bool isAxisFlipVertical, bool isAxisSwapHorzVert, Interfaces.BackButtonConfig backButton)
        {
            // Validation first; a missing, disconnected or different device throws before any
            // value is sent.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            //Build axis flips
            var flipAxisValue = FlipAxisMode.None;
            // Same flag building as UpdateHardwareConfigs; no flags set gives None.
            if (isAxisFlipHorizontal)
            {
                flipAxisValue |= FlipAxisMode.FlipHorizontal;
            }

            if (isAxisFlipVertical)
            {
                flipAxisValue |= FlipAxisMode.FlipVertical;
            }

            if (isAxisSwapHorzVert)
            {
                flipAxisValue |= FlipAxisMode.SwapHorzVert;
            }

            // The helper's own result is not needed: operationResult stays false when the call
            // does not complete, so a timeout throws just like a rejection.
            var operationResult = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                () => Device.SetMouseProperties(trackingSpeed, (int)flipAxisValue, (int)backButton),
                taskResult =>
                {
                    operationResult = taskResult;
                });

            if (!operationResult)
            {
                _logger.Error("Could not update device " + deviceSerialNumber + " mouse properties.");
                throw new Exception(Resources.HardwareConfigPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Update the trigger type config from the selected device.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <param name="triggerMode">The trigger type configuration</param>
        /// <returns></returns>
        public async Task UpdateTriggerMode(string deviceSerialNumber, Interfaces.TriggerMode triggerMode)
        {
            // Throws on an invalid selection before the device is asked.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            // False until the device answers, so both a refusal and a timeout reach the exception
            // below.
            var operationResult = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.SetTriggerMode((int)triggerMode),
                taskResult =>
                {
                    operationResult = taskResult;
                });

            if (!operationResult)
            {
                _logger.Error($"Could not set device {deviceSerialNumber} trigger mode {triggerMode}.");
                throw new Exception(Resources.HardwareConfigPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Update the stress stops configuration from the selected device.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <param name="isStressStopsEnable">The stress stops configuration</param>
        /// <returns></returns>
        public async Task UpdateStressStopsEnable(string deviceSerialNumber, bool isStressStopsEnable)
        {
            // Throws on an invalid selection before the device is asked.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            // False until the device answers, so a timeout is reported the same way as a refusal.
            var operationResult = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.EnableStressStops(isStressStopsEnable),
                taskResult =>
                {
                    operationResult = taskResult;
                });

            if (!operationResult)
            {
                _logger.Error("Could not " + (isStressStopsEnable ? "enable" : "disable") + " device " + deviceSerialNumber + " stress stops.");
                throw new Exception(Resources.HardwareConfigPropertyUpdate_Error);
            }
        }

        /// <summary>
        /// Load the temperature history from the selected device. (for the snap graph)
        /// If there is not enough measurements for a full maximum period, the graph will be shorter.
        /// For example, lets say we have 30 measurements (1 per hour) and we would like to plot the
        /// last 24h (maxNumberOfSamples), but we have only collected 7 hours, the graph will be 7 hours
        /// (each hour in the X axis).
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <param name="maxNumberOfSamples">Maximum period (or number of samples) to plot (24)</param>
        /// <param name="samplesIntervalInSeconds">The interval for each period (or sample) (3600 -> hours)</param>
        /// <returns>An array with the temperature graph models for each encoder</returns>
        public async Task<GraphElapseTimePointModel[][]> GetDeviceTemperatureHistoryDataAsync(string deviceSerialNumber, int maxNumberOfSamples, int samplesIntervalInSeconds)
        {
            // Validation first; the whole history is then fetched in one timed call.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            ITemperatureDataHistory temperatureHistory = null;
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.GetTemperatureDataHistory(),
                taskResult =>
                {
                    temperatureHistory = taskResult;
                });

            // An empty history is treated like a failed read; this also keeps the sample index
            // below from starting at -1.
            if (!result || temperatureHistory == null || temperatureHistory.TemperatureHistoryCount == 0)
            {
                _logger.Error("Could not load temperature history data for device " + deviceSerialNumber + ".");
                throw new Exception(Resources.DeviceManager_ErrorLoadingTemperatureHistory);
            }

            // The newest sample's timestamp anchors the time axis, and each period steps back from
            // it.
            var currentTimeStamp = DateTimeHelper.ConvertTimeStampInDateTime(temperatureHistory.CurrentTimeStamp);
            // Periods are the whole intervals contained in the history, rounded down: 30000
            // samples at 3600 per period give 8 periods, and 86400 samples give 24. A history
            // shorter than one interval gives zero periods and empty series.
            var maxPeriodByCurrentSamples = (int)((temperatureHistory.TemperatureHistoryCount * 1.0) / samplesIntervalInSeconds);
            // The count is capped by maxNumberOfSamples: 100000 samples at 3600 give 27, which is
            // cut to 24.
            var numberOfPeriods = maxPeriodByCurrentSamples <= maxNumberOfSamples
                ? maxPeriodByCurrentSamples
                : maxNumberOfSamples;

            // The number of series depends on the model through GetNumberOfTemperatureSensors; the
            // first six series are written unconditionally below, so this count must be at least
            // six.
            var numberOfEncoders = GetNumberOfTemperatureSensors();

            // One row per sensor, each holding one point per period, newest first.
            var graphModels = new GraphElapseTimePointModel[numberOfEncoders][];
            for (var i = 0; i < numberOfEncoders; i++)
            {
                graphModels[i] = new GraphElapseTimePointModel[numberOfPeriods];
            }

            // The newest sample sits at the last index, and each period moves back
            // samplesIntervalInSeconds entries, matching the timestamp that moves back the same
            // number of seconds. With 86400 samples and an interval of 3600, period 0 reads index
            // 86399 and period 23 reads 86399 - 82800 = 3599.
            var currentGarroDexSample = temperatureHistory.TemperatureHistoryCount - 1;
            for (var period = 0; period < numberOfPeriods; period++)
            {
                var timeStamp = currentTimeStamp.AddSeconds(-period * samplesIntervalInSeconds);
                var garroDexSample = currentGarroDexSample - (period * samplesIntervalInSeconds);

                graphModels[0][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature1[garroDexSample], timeStamp);
                graphModels[1][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature2[garroDexSample], timeStamp);
                graphModels[2][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature3[garroDexSample], timeStamp);
                graphModels[3][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature4[garroDexSample], timeStamp);
                graphModels[4][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature5[garroDexSample], timeStamp);
                graphModels[5][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature6[garroDexSample], timeStamp);
                // Series seven to nine are filled only when the sensor count reaches them. For a
                // count of six, only the unconditional six are written; counts other than seven,
                // eight or nine add nothing.
                switch (numberOfEncoders)
                {
                    case 9:
                        graphModels[6][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature7[garroDexSample], timeStamp);
                        graphModels[7][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature8[garroDexSample], timeStamp);
                        graphModels[8][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature9[garroDexSample], timeStamp);
                        break;
                    case 8:
                        graphModels[6][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature7[garroDexSample], timeStamp);
                        graphModels[7][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature8[garroDexSample], timeStamp);
                        break;
                    case 7:
                        graphModels[6][period] = new GraphElapseTimePointModel(temperatureHistory.Temperature7[garroDexSample], timeStamp);
                        break;
                }
            }

            return graphModels;
        }

        /// <summary>
        /// Load the last temperature history from the selected device. (for real-time temperature graph)
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <returns>An array with the temperature graph models for each encoder (last sample only)</returns>
        public async Task<GraphElapseTimePointModel[]> GetDeviceLastTemperatureDataAsync(string deviceSerialNumber)
        {
            // Validation first; only the latest item is fetched, which keeps this cheap enough for
            // a live graph.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            ITemperatureDataHistory temperatureHistory = null;
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.GetLastTemperatureDataItem(),
                taskResult =>
                {
                    temperatureHistory = taskResult;
                });

            // An empty item is treated as a failed read, so element zero below always exists.
            if (!result || temperatureHistory == null || temperatureHistory.TemperatureHistoryCount == 0)
            {
                throw new Exception(Resources.DeviceManager_ErrorLoadingTemperatureSample);
            }

            var currentTimeStamp = DateTimeHelper.ConvertTimeStampInDateTime(temperatureHistory.CurrentTimeStamp);
            var numberOfEncoders = GetNumberOfTemperatureSensors();

            // Element zero of each array is the only sample used, and every series shares the same
            // current timestamp.
            var graphModels = new GraphElapseTimePointModel[numberOfEncoders];

            graphModels[0] = new GraphElapseTimePointModel(temperatureHistory.Temperature1[0], currentTimeStamp);
            graphModels[1] = new GraphElapseTimePointModel(temperatureHistory.Temperature2[0], currentTimeStamp);
            graphModels[2] = new GraphElapseTimePointModel(temperatureHistory.Temperature3[0], currentTimeStamp);
            graphModels[3] = new GraphElapseTimePointModel(temperatureHistory.Temperature4[0], currentTimeStamp);
            graphModels[4] = new GraphElapseTimePointModel(temperatureHistory.Temperature5[0], currentTimeStamp);
            graphModels[5] = new GraphElapseTimePointModel(temperatureHistory.Temperature6[0], currentTimeStamp);

            switch (numberOfEncoders)
            {
                case 9:
                    graphModels[6] = new GraphElapseTimePointModel(temperatureHistory.Temperature7[0], currentTimeStamp);
                    graphModels[7] = new GraphElapseTimePointModel(temperatureHistory.Temperature8[0], currentTimeStamp);
                    graphModels[8] = new GraphElapseTimePointModel(temperatureHistory.Temperature9[0], currentTimeStamp);
                    break;
                case 8:
                    graphModels[6] = new GraphElapseTimePointModel(temperatureHistory.Temperature7[0], currentTimeStamp);
                    graphModels[7] = new GraphElapseTimePointModel(temperatureHistory.Temperature8[0], currentTimeStamp);
                    break;
                case 7:
                    graphModels[6] = new GraphElapseTimePointModel(temperatureHistory.Temperature7[0], currentTimeStamp);
                    break;
            }

            return graphModels;
        }

        /// <summary>
        /// Quantum18 types report two more sensors than encoders, ScanArm always reports eight, and
        /// other models report one per encoder. For example, a Quantum18 arm with seven encoders
        /// gives nine series, and one with six encoders gives eight.
        /// </summary>
        private int GetNumberOfTemperatureSensors()
        {
            return Device.ArmModel == GarroDexModel.Quantum18_Type_10 ||
                   Device.ArmModel == GarroDexModel.Quantum18_Type_11 ||
                   Device.ArmModel == GarroDexModel.Quantum18_Type_13 ||
                   Device.ArmModel == GarroDexModel.Quantum18_Type_14 ||
                   Device.ArmModel == GarroDexModel.Quantum18_Type_12
                ? Device.EncoderCount + 2
                : Device.ArmModel == GarroDexModel.ScanArm
                    ? 8
                    : Device.EncoderCount;
        }


        /// <summary>
        /// Get the device temperature history from the selected device. (for the report)
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <returns>A CSV-based comma separated text with the report</returns>
        public async Task<string> GetDeviceFullTemperatureHistoryReportAsync(string deviceSerialNumber)
        {
            // Validation first; the report covers the full stored history.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            ITemperatureDataHistory temperatureHistory = null;
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.GetTemperatureDataHistory(),
                taskResult =>
                {
                    temperatureHistory = taskResult;
                });

            // An empty history raises the report error rather than producing a header with no
            // rows.
            if (!result || temperatureHistory == null || temperatureHistory.TemperatureHistoryCount == 0)
            {
                _logger.Error("Could not load temperature history data for device " + deviceSerialNumber + ".");
                throw new Exception(Resources.DeviceManager_ErrorGeneratingTemperatureReport);
            }

            // The sensor count chooses the column layout below; it can differ from
            // DeviceNumberOfEncoders, which goes into the header.
            var numberOfEncoders = GetNumberOfTemperatureSensors();

            // Both the start time and the current time are written into the header, together with
            // the sample count and the Celsius unit label.
            var startTime = DateTimeHelper.ConvertTimeStampInDateTime(temperatureHistory.TemperatureStartTime24Hr);
            var currentTimeStamp = DateTimeHelper.ConvertTimeStampInDateTime(temperatureHistory.CurrentTimeStamp);

            // The report is assembled in memory and returned as one string; nothing is written to
            // disk here.
            var stringBuilder = new StringBuilder();

            //Header
            stringBuilder.AppendFormat(Resources.TemperatureGraphReportTemplate, DeviceSerialNumber,
                DeviceNumberOfEncoders, startTime, currentTimeStamp,
                temperatureHistory.TemperatureHistoryCount, Resources.TemperatureUnitCelsius);
            // The column layout is chosen by sensor count. Any count outside six to nine throws
            // the no-template error after the header has already been built, and that partial text
            // is discarded.
            switch (numberOfEncoders)
            {
                case 6:
                {
                    // Two line breaks separate the header block from the column titles.
                    stringBuilder.AppendLine();
                    stringBuilder.AppendLine();
                    // Titles and rows both start with two empty cells, so the data values line up
                    // under their titles.
                    stringBuilder.Append($",,{Resources.TemperatureGraphReportEncoderLabel} 1," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 2," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 3," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 4," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 5," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 6");

                    // Every stored sample is written, oldest first, one line each, unlike the
                    // graph methods, which take one entry per interval.
                    for (var period = 0; period < temperatureHistory.TemperatureHistoryCount; period++)
                    {
                        stringBuilder.AppendLine();
                        // Values use the invariant culture, so the decimal separator is always a
                        // point and never collides with the comma delimiter.
                        stringBuilder.AppendFormat(",,{0},{1},{2},{3},{4},{5}",
                            temperatureHistory.Temperature1[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature2[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature3[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature4[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature5[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature6[period].ToString(CultureInfo.InvariantCulture)
                        );
                    }

                    break;
                }
                // Seven sensors: seven encoder columns, with no base or probe column.
                case 7:
                {
                    stringBuilder.AppendLine();
                    stringBuilder.AppendLine();
                    stringBuilder.Append($",,{Resources.TemperatureGraphReportEncoderLabel} 1," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 2," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 3," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 4," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 5," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 6," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 7");

                    for (var period = 0; period < temperatureHistory.TemperatureHistoryCount; period++)
                    {
                        stringBuilder.AppendLine();
                        stringBuilder.AppendFormat(",,{0},{1},{2},{3},{4},{5},{6}",
                            temperatureHistory.Temperature1[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature2[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature3[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature4[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature5[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature6[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature7[period].ToString(CultureInfo.InvariantCulture)
                        );
                    }

                    break;
                }
                // Eight sensors: the first column is labelled as the base, and the last is
                // labelled as the probe for the Quantum18 types, which reach eight sensors with
                // six encoders, and as encoder 7 for other models such as ScanArm.
                case 8:
                {
                    var seven = (DeviceType == GarroDexModel.Quantum18_Type_10) ||
                                (DeviceType == GarroDexModel.Quantum18_Type_11) ||
                                (DeviceType == GarroDexModel.Quantum18_Type_13) ||
                                (DeviceType == GarroDexModel.Quantum18_Type_14) ||
                                (DeviceType == GarroDexModel.Quantum18_Type_12)
                        ? Resources.TemperatureGraphReportProbeLabel
                        : $"{Resources.TemperatureGraphReportEncoderLabel} 7";

                    stringBuilder.AppendLine();
                    stringBuilder.AppendLine();
                    stringBuilder.Append($",,{Resources.TemperatureGraphReportBaseLabel}," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 1," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 2," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 3," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 4," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 5," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 6," + seven);

                    for (var period = 0; period < temperatureHistory.TemperatureHistoryCount; period++)
                    {
                        stringBuilder.AppendLine();
                        stringBuilder.AppendFormat(",,{0},{1},{2},{3},{4},{5},{6},{7}",
                            temperatureHistory.Temperature1[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature2[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature3[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature4[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature5[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature6[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature7[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature8[period].ToString(CultureInfo.InvariantCulture)
                        );
                    }

                    break;
                }
                // Nine sensors: base, seven encoders and probe, one column for each of
                // Temperature1 through Temperature9.
                case 9:
                {
                    stringBuilder.AppendLine();
                    stringBuilder.AppendLine();
                    stringBuilder.Append($",,{Resources.TemperatureGraphReportBaseLabel}," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 1," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 2," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 3," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 4," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 5," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 6," +
                                         $"{Resources.TemperatureGraphReportEncoderLabel} 7," +
                                         $"{Resources.TemperatureGraphReportProbeLabel}");

                    for (var period = 0; period < temperatureHistory.TemperatureHistoryCount; period++)
                    {
                        stringBuilder.AppendLine();
                        stringBuilder.AppendFormat(",,{0},{1},{2},{3},{4},{5},{6},{7},{8}",
                            temperatureHistory.Temperature1[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature2[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature3[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature4[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature5[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature6[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature7[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature8[period].ToString(CultureInfo.InvariantCulture),
                            temperatureHistory.Temperature9[period].ToString(CultureInfo.InvariantCulture)
                        );
                    }

                    break;
                }
                // Reached for any sensor count without a layout, including counts below six or
                // above nine.
                default:
                    _logger.Error("Report template not found for device " + deviceSerialNumber + ".");
                    throw new Exception(Resources.DeviceManager_ErrorNoTemplateFoundForThisDevice);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Load the temperature stability history from the selected device. (for the snap graph)
        /// If there is not enough measurements for a full maximum period, the graph will be shorter.
        /// For example, lets say we have 30 measurements (1 per hour) and we would like to plot the
        /// last 24h (maxNumberOfSamples), but we have only collected 7 hours, the graph will be 7 hours
        /// (each hour in the X axis).
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <param name="maxNumberOfSamples">Maximum period (or number of samples) to plot (24)</param>
        /// <param name="samplesIntervalInSeconds">The interval for each period (or sample) (3600 -> hours)</param>
        /// <returns>An array with the temperature graph models for the whole device.</returns>
        public async Task<GraphElapseTimePointModel[]> GetDeviceTemperatureStabilityHistoryDataAsync(string deviceSerialNumber, int maxNumberOfSamples, int samplesIntervalInSeconds)
        {
            // Validation first; the stability graph draws from the same full history as the
            // per-sensor graph.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            ITemperatureDataHistory temperatureHistory = null;
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.GetTemperatureDataHistory(),
                taskResult =>
                {
                    temperatureHistory = taskResult;
                });

            if (!result || temperatureHistory == null || temperatureHistory.TemperatureHistoryCount == 0)
            {
                _logger.Error("Could not load temperature history data for device " + deviceSerialNumber + ".");
                throw new Exception(Resources.DeviceManager_ErrorLoadingTemperatureStabilityHistory);
            }

            var currentTimeStamp = DateTimeHelper.ConvertTimeStampInDateTime(temperatureHistory.CurrentTimeStamp);
            // The same rounding-down and capping as the per-sensor graph: 30000 samples at 3600
            // give 8 points, and a history shorter than one interval gives an empty array.
            var maxPeriodByCurrentSamples = (int)((temperatureHistory.TemperatureHistoryCount * 1.0) / samplesIntervalInSeconds);
            var numberOfPeriods = maxPeriodByCurrentSamples <= maxNumberOfSamples
                ? maxPeriodByCurrentSamples
                : maxNumberOfSamples;

            var graphModels = new GraphElapseTimePointModel[numberOfPeriods];

            // The newest sample sits at the last index, and each point steps back
            // samplesIntervalInSeconds entries, so its timestamp and index move back together.
            var currentGarroDexSample = temperatureHistory.TemperatureHistoryCount - 1;
            for (var period = 0; period < numberOfPeriods; period++)
            {
                var timeStamp = currentTimeStamp.AddSeconds(-period * samplesIntervalInSeconds);
                var garroDexSample = currentGarroDexSample - (period * samplesIntervalInSeconds);

                // Only the AverageTemperature series is plotted, so there is one point per period
                // for the whole device.
                graphModels[period] = new GraphElapseTimePointModel(temperatureHistory.AverageTemperature[garroDexSample], timeStamp);
            }

            return graphModels;
        }

        /// <summary>
        /// Load the last temperature stability from the selected device. (for real-time temperature stability graph)
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <returns>The temperature stability graph model (last sample only)</returns>
        public async Task<GraphElapseTimePointModel> GetDeviceLastTemperatureStabilityDataAsync(string deviceSerialNumber)
        {
            // Validation first; only the latest item is fetched.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            ITemperatureDataHistory temperatureHistory = null;
            var result = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.GetLastTemperatureDataItem(),
                taskResult =>
                {
                    temperatureHistory = taskResult;
                });

            // An empty item is treated as a failed read, so element zero below always exists.
            if (!result || temperatureHistory == null || temperatureHistory.TemperatureHistoryCount == 0)
            {
                throw new Exception(Resources.DeviceManager_ErrorLoadingTemperatureStabilitySample);
            }

            var currentTimeStamp = DateTimeHelper.ConvertTimeStampInDateTime(temperatureHistory.CurrentTimeStamp);

            // A single point built from the latest average temperature and its timestamp.
            var graphModels = new GraphElapseTimePointModel(temperatureHistory.AverageTemperature[0], currentTimeStamp);

            return graphModels;
        }

        /// <summary>
        /// Update the enable/disable working volume limit feature configuration on the selected device.
        /// (This options is only available for the Quantum 18 Robotic Type 12 and 14) 
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number</param>
        /// <param name="enable">Whether enable the feature or not</param>
        /// <returns></returns>
        public async Task EnableWorkingVolumeLimit(string deviceSerialNumber, bool enable)
        {
            // Unlike UpdateHardwareConfigs, nothing here checks the arm model; whether the setting
            // is accepted is left to the device, and a refusal throws below.
            ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);

            var operationResult = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => Device.EnableWorkingVolumeLimit(enable),
                taskResult =>
                {
                    operationResult = taskResult;
                });

            if (!operationResult)
            {
                _logger.Error("Could not " + (enable ? "enable" : "disable") + " device " + deviceSerialNumber + " working volume limit.");
                throw new Exception(Resources.HardwareConfigPropertyUpdate_Error);
            }
        }

        #region Private Method & sampler
        /// <summary>
        /// Only a disconnect of the selected serial clears Device and IsDeviceConnected.
        /// HasDeviceLoaded and DeviceSerialNumber stay, so a later connect of the same serial can
        /// restore the selection.
        /// </summary>
        private void OnGarroDexDisconnected(object sender, GarroDexDisconnectedEventArgs e)
        {
            _logger.Information("Device " + e.GarroDexSerialNumber + " disconnected.");
            // The stored serial is string.Empty when nothing is selected, so a disconnect then
            // never matches and only the general event is raised.
            if (e.GarroDexSerialNumber.Equals(DeviceSerialNumber))
            {
                // Clearing through the setter detaches the device handlers, so no stale updates
                // are relayed while the device is away.
                Device = null;
                IsDeviceConnected = false;

                var handler = ConnectionToSelectedDeviceLost;
                if (handler != null)
                {
                    _synchronizationContext.Post(o => handler(this,
                            new EventArgs<string>(DeviceSerialNumber)),
                        this);
                }
            }

            // DeviceDisconnected is posted for every device, selected or not, and carries the
            // serial from the notification.
            var deviceDisconnectedHandler = DeviceDisconnected;
            if (deviceDisconnectedHandler != null)
            {
                _synchronizationContext.Post(o => deviceDisconnectedHandler(this,
                        new EventArgs<string>(e.GarroDexSerialNumber)),
                    this);
            }
        }

        /// <summary>
        /// Raised only from RestoreSelectedDevice, once the selected device is connected again; its
        /// argument is the stored serial.
        /// </summary>
        private void OnConnectionToActiveDeviceRestored()
        {
            var handler = ConnectionToSelectedDeviceRestored;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(DeviceSerialNumber)),
                    this);
            }
        }

        /// <summary>
        /// Declared async void because it is an event handler. When the serial matches the
        /// selection, restoration is awaited first, so DeviceConnected is posted only after the
        /// restore attempt has finished.
        /// </summary>
        private async void OnGarroDexConnected(object sender, GarroDexConnectedEventArgs e)
        {
            _logger.Information("Device " + e.GarroDexSerialNumber + " connected.");
            // Matches only the stored serial; after an unselect that serial is empty, so no
            // restoration is attempted.
            if (e.GarroDexSerialNumber.Equals(DeviceSerialNumber))
            {
                await RestoreSelectedDevice();
            }

            // Posted for every device that connects, whether or not restoration succeeded.
            var deviceConnectedHandler = DeviceConnected;
            if (deviceConnectedHandler != null)
            {
                _synchronizationContext.Post(o => deviceConnectedHandler(this,
                        new EventArgs<string>(e.GarroDexSerialNumber)),
                    this);
            }
        }

        /// <summary>
        /// Relays the device's probe disconnect with the arm's serial as the argument.
        /// </summary>
        private void OnDeviceProbeDisconnected(object sender, IProbeDisconnectedEventArgs args)
        {
            var handler = ProbeDisconnected;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(args.GarroDexSerialNumber)),
                    this);
            }
        }

        /// <summary>
        /// Relays the device's active probe change; listeners receive the arm's serial, not the
        /// probe's.
        /// </summary>
        private void OnDeviceActiveProbeChanged(object sender, ActiveProbeChangedUpdateEventArgs args)
        {
            var handler = ActiveProbeChanged;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(args.GarroDexSerialNumber)),
                    this);
            }
        }

        /// <summary>
        /// Relays the device's probe connect with the arm's serial as the argument.
        /// </summary>
        private void OnDeviceProbeConnected(object sender, IProbeConnectedEventArgs args)
        {
            var handler = ProbeConnected;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(args.GarroDexSerialNumber)),
                    this);
            }
        }

        /// <summary>
        /// Laser line probe events carry the probe's own serial, not the arm's; the arm's serial
        /// appears only in the log line.
        /// </summary>
        private void OnDeviceLaserLineProbeDisconnected(object sender, LaserLineProbeDisconnectedEventArgs args)
        {
            _logger.Information("Device " + args.GarroDexSerialNumber + ": LLP Disconnected " + args.LlpSerialNumber);
            var handler = LaserLineProbeDisconnected;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(args.LlpSerialNumber)),
                    this);
            }
        }

        /// <summary>
        /// Carries the probe's serial; the same outward event is also raised when a probe is
        /// attached.
        /// </summary>
        private void OnDeviceLaserLineProbeConnected(object sender, LaserLineProbeConnectedEventArgs args)
        {
            _logger.Information("Device " + args.GarroDexSerialNumber + ": LLP Connected " + args.LlpSerialNumber);
            var handler = LaserLineProbeConnected;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(args.LlpSerialNumber)),
                    this);
            }
        }

        /// <summary>
        /// Raises the same outward event as a disconnect, so listeners cannot tell detach from
        /// disconnect; only the log text differs.
        /// </summary>
        private void OnDeviceLaserLineProbeDetached(object sender, LaserLineProbeDetachedEventArgs e)
        {
            _logger.Information("Device " + e.GarroDexSerialNumber + ": LLP Detached " + e.LlpSerialNumber);
            var handler = LaserLineProbeDisconnected;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(e.LlpSerialNumber)),
                    this);
            }
        }

        /// <summary>
        /// Raises the same outward event as a connect, carrying the probe's serial.
        /// </summary>
        private void OnDeviceLaserLineProbeAttached(object sender, LaserLineProbeAttachedEventArgs e)
        {
            _logger.Information("Device " + e.GarroDexSerialNumber + ": LLP Attached " + e.LlpSerialNumber);
            var handler = LaserLineProbeConnected;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<string>(e.LlpSerialNumber)),
                    this);
            }
        }

        #region State Machines

        /// <summary>
        /// ButtonState holds both buttons: 1 means red only, 2 green only, 3 both, and any other
        /// value neither. Both contexts receive an action on every update, pressed or released,
        /// timed by the device's own timestamp converted to DateTime rather than by arrival time.
        /// </summary>
        private void OnDeviceGarroDexButtonStateChanged(object sender, GarroDexButtonStateChangedEventArgs args)
        {
            var dateTimeStamp = DateTimeHelper.ConvertTimeStampInDateTime(args.TimeStamp);
            var greenButton = args.ButtonState == 2 || args.ButtonState == 3;
            var redButton = args.ButtonState == 1 || args.ButtonState == 3;
            // Each context is told the current state even when it has not changed, so it can
            // measure how long a press lasts.
            _greenButtonContext.HandleAction(greenButton, dateTimeStamp);
            _redButtonContext.HandleAction(redButton, dateTimeStamp);
        }

        /// <summary>
        /// Triggered if the button was pressed and hold for more than '_longPressDurationInMilliseconds' seconds
        /// </summary>
        /// <param name="sender">Source of the calling event</param>
        /// <param name="args">Event arguments</param>
        private void ButtonPressAndHold(object sender, ArmButtonEventArgs args)
        {
            // The context's args are forwarded unchanged, with this manager as the sender.
            var handler = DeviceButtonPressAndHold;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this, args), this);
            }
        }

        /// <summary>
        /// Triggered if the button was pressed (for less than MAX_INTERVAL_FOR_LONG_PRESSES_IN_MILLISECONDS)
        /// </summary>
        /// <param name="sender">Source of the calling event</param>
        /// <param name="args">Event arguments</param>
        private void ButtonPressed(object sender, ArmButtonEventArgs args)
        {
            // Same forwarding as the press-and-hold handler, for short presses.
            var handler = DeviceButtonPressed;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this, args), this);
            }
        }
        #endregion

        #region Sampling information

        /// <summary>
        /// Every update message is posted separately, so a high update rate queues one callback per
        /// message on the context.
        /// </summary>
        private void OnDeviceGarroDexUpdate(object sender, GarroDexUpdateEventArgs args)
        {
            var handler = GarroDexUpdate;
            if (handler != null)
            {
                _synchronizationContext.Post(o => handler(this,
                        new EventArgs<IGarroDexUpdate>(args.GarroDexUpdate)),
                    this);
            }
        }
        #endregion

        #endregion

        #region Dispose
        /// <summary>
        /// One state machine per button, created in the constructor and disposed in Dispose; both
        /// receive every button state update from the device.
        /// </summary>
        private readonly DeviceButtonContext _greenButtonContext;
        private readonly DeviceButtonContext _redButtonContext;


        /// <summary>
        /// Makes a second Dispose call return without doing anything.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Backing field for Device; assign it through the property so that device subscriptions
        /// stay balanced.
        /// </summary>
        private IGarroDex _device;

        /// <summary>
        /// Releases subscriptions and the two button contexts. The device's own settings are left
        /// as they are, so callers that want them restored unselect before disposing.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            // Clearing through the setter detaches every device handler before the ATL and button
            // subscriptions are removed.
            Device = null;

            // After this, connect and disconnect notifications no longer reach this instance, so
            // no restoration can start during or after disposal.
            _atlServiceManager.DeviceManager.GarroDexConnected -= OnGarroDexConnected;
            _atlServiceManager.DeviceManager.GarroDexDisconnected -= OnGarroDexDisconnected;

            _greenButtonContext.ButtonPressed -= ButtonPressed;
            _greenButtonContext.ButtonPressAndHold -= ButtonPressAndHold;
            // Each context's handlers are removed before it is disposed, so nothing it raises
            // during disposal reaches this manager.
            _greenButtonContext.Dispose();

            _redButtonContext.ButtonPressed -= ButtonPressed;
            _redButtonContext.ButtonPressAndHold -= ButtonPressAndHold;
            _redButtonContext.Dispose();
        }
        #endregion
    }
}
