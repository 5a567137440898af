using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.DataModels.Arm;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.StateMachines;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the GarroDex Manager methods and events.
    /// </summary>
    public interface IDeviceManager : IDisposable
    {
        /// <summary>
        /// Gets the connected device instance.
        /// </summary>
        IGarroDex Device { get; }

        /// <summary>
        /// Gets how many encoders has the device.
        /// </summary>
        int DeviceNumberOfEncoders { get; }

        /// <summary>
        /// Gets information about the current status of the connection to the GarroDex.
        /// </summary>
        bool HasDeviceLoaded { get; }

        /// <summary>
        /// Returns the serial number of the device or null if there is no device.
        /// </summary>
        string DeviceSerialNumber { get; }

        /// <summary>
        /// Returns the device connection status.
        /// </summary>
        bool IsDeviceConnected { get; }

        /// <summary>
        /// Returns the iProbe button capabilities information.
        /// </summary>
        bool IsDeviceIProbeCapable { get; }

        /// <summary>
        /// Return the device type.
        /// </summary>
        GarroDexModel DeviceType { get; }

        /// <summary>
        /// Return the type of connection being used to connect the device.
        /// </summary>
        DeviceConnectionType ConnectionType { get; }

        /// <summary>
        /// Return hardware support level of the device.
        /// </summary>
        HardwareSupportLevel HardwareSupportLevel { get; }

        /// <summary>
        /// Raised when a device has been selected
        /// </summary>
        event EventHandler<EventArgs<string>> DeviceSelected;

        /// <summary>
        /// Raised when a device has been unselected (loaded).
        /// </summary>
        event EventHandler<EventArgs<string>> DeviceUnselected;

        /// <summary>
        /// Raised when we lost communication to the GarroDex
        /// </summary>
        event EventHandler<EventArgs<string>> ConnectionToSelectedDeviceLost;

        /// <summary>
        /// Raised when we restore communication to the GarroDex
        /// </summary>
        event EventHandler<EventArgs<string>> ConnectionToSelectedDeviceRestored;

        /// <summary>
        /// Raised when a GarroDex is connected.
        /// </summary>
        event EventHandler<EventArgs<string>> DeviceConnected;

        /// <summary>
        /// Raised when a GarroDex is disconnected.
        /// </summary>
        event EventHandler<EventArgs<string>> DeviceDisconnected;

        /// <summary>
        /// Raised when the user uses a different (but not default) probe
        /// </summary>
        event EventHandler<EventArgs<string>> ActiveProbeChanged;

        /// <summary>
        /// Raised when the device's active probe is connected.
        /// </summary>
        event EventHandler<EventArgs<string>> ProbeConnected;

        /// <summary>
        /// Raised when the device's active probe is disconnected.
        /// </summary>
        event EventHandler<EventArgs<string>> ProbeDisconnected;

        /// <summary>
        /// Raised when the device's active LLP Probe is connected.
        /// </summary>
        event EventHandler<EventArgs<string>> LaserLineProbeConnected;

        /// <summary>
        /// Raised when the device's active LLP Probe is disconnected.
        /// </summary>
        event EventHandler<EventArgs<string>> LaserLineProbeDisconnected;

        /// <summary>
        /// Raised when the user press an a button or trigger on the Arm
        /// </summary>
        event EventHandler<ArmButtonEventArgs> DeviceButtonPressed;

        /// <summary>
        /// Raised when the user press and hold the trigger.
        /// </summary>
        event EventHandler<ArmButtonEventArgs> DeviceButtonPressAndHold;

        /// <summary>
        /// Raised when we get Arm updates
        /// </summary>
        event EventHandler<EventArgs<IGarroDexUpdate>> GarroDexUpdate;

        /// <summary>
        /// Validates if device is loaded and connected.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        bool ValidateIfDeviceIsLoadedAndConnected(string deviceSerialNumber);

        /// <summary>
        /// Return the list of the available GarroDexs (connected via USB, Bluetooth or Both).
        /// </summary>
        Task<List<Tuple<string, GarroDexConnectionType>>> GetDevicesList();

        /// <summary>
        /// Select and create a connection to the GarroDex to start communication.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to load.</param>
        Task<bool> SelectDevice(string deviceSerialNumber);

        /// <summary>
        /// Restore the GarroDex previously selected before the app was shut down.
        /// </summary>
        Task<bool> RestoreSelectedDevice();

        /// <summary>
        /// Gracefully close the connection on the GarroDex.
        /// </summary>
        Task<bool> UnselectCurrentDeviceAsync();

        /// <summary>
        /// Gracefully close the connection on the GarroDex.
        /// </summary>
        bool UnselectCurrentDevice();

        /// <summary>
        /// Return the arm calibraion accuracy value.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        /// <param name="isLaserScanner">If arm is using a CMM or laser scanner probe.</param>
        Task<double> GetDeviceAccuracy(string deviceSerialNumber, bool isLaserScanner);

        /// <summary>
        /// Return the probe calibration accuracy value.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="isLaserScanner">If arm is using a CMM or laser scanner probe.</param>
        Task<double> GetProbeAccuracy(string deviceSerialNumber, bool isLaserScanner);

        /// <summary>
        /// Enables updates of the Buttons state.
        /// </summary>
        Task<bool> EnableArmButtonStateUpdatesAsync();

        /// <summary>
        /// Disable updates of the Buttons state.
        /// </summary>
        Task<bool> DisableArmButtonStateUpdatesAsync();

        /// <summary>
        /// Enable updates of the GarroDex's state.
        /// </summary>
        Task<bool> EnableGarroDexUpdateAsync();

        /// <summary>
        /// Disable updates of the GarroDex's state.
        /// </summary>
        Task<bool> DisableGarroDexUpdateAsync();

        /// <summary>
        /// Enable updates of the Laser Line probe.
        /// </summary>
        /// <returns>If the command was accepted.</returns>
        Task<bool> LlpEnableScanArmUpdateAsync();

        /// <summary>
        /// Disable updates of the Laser Line probe.
        /// </summary>
        /// <returns>If the command was accepted.</returns>
        Task<bool> LlpDisableScanArmUpdateAsync();

        /// <summary>
        /// Returns the Arm Compensation Support object.
        /// </summary>
        Task<ArmCompensationSupport> GetArmCompensationSupport();

        /// <summary>
        /// Gets the hardware configurations of the selected device.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task<HardwareConfigurationModel> LoadHardwareConfigs(string deviceSerialNumber);

        /// <summary>
        /// Sets the hardware configurations to the device.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="hwConfig">Hardware configuration to update.</param>
        Task UpdateHardwareConfigs(string deviceSerialNumber, HardwareConfigurationModel hwConfig);

        /// <summary>
        /// Reloads battery and other hardware configuration details - derived classes can overwrite.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="hwConfig">Hardware configuration to update.</param>
        Task<bool> ReloadBatteryDetails(string deviceSerialNumber, HardwareConfigurationModel hwConfig);

        /// <summary>
        /// Sets the mouse properties to the device.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="trackingSpeed">Mouse tracking speed.</param>
        /// <param name="isAxisFlipHorizontal">Flag indicates if it's needed to flip mouse X coordinates.</param>
        /// <param name="isAxisFlipVertical">Flag indicates if it's needed to flip mouse Y coordinates.</param>
        /// <param name="isAxisSwapHorzVert">Flag indicates if it's needed to swap X and Y coordinates of mouse.</param>
        /// <param name="backButton">Parameters for Back Button: type and direction.</param>
        Task UpdateMouseProperties(string deviceSerialNumber, int trackingSpeed, bool isAxisFlipHorizontal, bool isAxisFlipVertical, bool isAxisSwapHorzVert, BackButtonConfig backButton);

        /// <summary>
        /// Sets the trigger mode.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        /// <param name="triggerMode">Trigger mode to execute this query.</param>
        Task UpdateTriggerMode(string deviceSerialNumber, TriggerMode triggerMode);

        /// <summary>
        /// Sets stress stops status.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        /// <param name="isStressStopsEnable">Stress stop status.</param>
        Task UpdateStressStopsEnable(string deviceSerialNumber, bool isStressStopsEnable);

        /// <summary>
        /// Gets temperature history data.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        /// <param name="maxNumberOfSamples">Max memory buffer available to get temperature history from.</param>
        /// <param name="samplesIntervalInSeconds">Sample interval to indicate when to take temperature data.</param>
        Task<GraphElapseTimePointModel[][]> GetDeviceTemperatureHistoryDataAsync(string deviceSerialNumber, int maxNumberOfSamples, int samplesIntervalInSeconds);

        /// <summary>
        /// Gets last temperature values.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        Task<GraphElapseTimePointModel[]> GetDeviceLastTemperatureDataAsync(string deviceSerialNumber);

        /// <summary>
        /// Gets full temperature history data report.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        Task<string> GetDeviceFullTemperatureHistoryReportAsync(string deviceSerialNumber);

        /// <summary>
        /// Gets temperature history data and returns the temperature stability.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        /// <param name="maxNumberOfSamples">Max memory buffer available to get temperature history from.</param>
        /// <param name="samplesIntervalInSeconds">Sample interval to indicate when to take temperature data.</param>
        Task<GraphElapseTimePointModel[]> GetDeviceTemperatureStabilityHistoryDataAsync(string deviceSerialNumber, int maxNumberOfSamples, int samplesIntervalInSeconds);

        /// <summary>
        /// Gets last temperature values.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        Task<GraphElapseTimePointModel> GetDeviceLastTemperatureStabilityDataAsync(string deviceSerialNumber);

        /// <summary>
        /// Enable the current working volume limit restrictions to use the arm and get points only inside this.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this query.</param>
        /// <param name="enable">Enable or disable the working volume limit restrictions.</param>
        Task EnableWorkingVolumeLimit(string deviceSerialNumber, bool enable);
    }
}
