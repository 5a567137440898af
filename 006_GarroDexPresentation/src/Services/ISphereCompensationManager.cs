using System;
using System.Threading.Tasks;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Probe.Calibration;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the GarroDex Sphere Compensation Manager methods and events.
    /// </summary>
    public interface ISphereCompensationManager : IDisposable
    {
        /// <summary>
        /// Raised when the Sphere compensation has been completed.
        /// </summary>
        event EventHandler SphereCompensationCompleted;

        /// <summary>
        /// Raised when arm is ready for use of Probe Adaptor.
        /// </summary>
        event EventHandler SphereCompensationProbeAdapterUpdate;

        /// <summary>
        /// Raised when a compensation point has been taken or taken with errors.
        /// </summary>
        event EventHandler<SphereCompensationResultEventArgs> SphereCompensationResult;

        /// <summary>
        /// Raised when the device Sphere compensation data has been updated.
        /// </summary>
        event EventHandler<EventArgs<SphereCompensationState>> SphereCompensationDataUpdated;

        /// <summary>
        /// Raised when an error message has appeared with more details about the condition of the device.
        /// </summary>
        event EventHandler<ErrorMsgEventArgs> SphereCompensationErrorMessage;

        /// <summary>
        /// Starts a Sphere compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="useKnownSphere">Use a known sphere as the master sphere.</param>
        /// <param name="knownSphereDiameter">Diameter of the known sphere.</param>
        /// <param name="hasGuidance">IProbe has guidance buttons.</param>
        /// <param name="enableAdapter">It is allowed to use probe adaptor.</param>
        Task StartCompensation(string deviceSerialNumber, bool useKnownSphere, double knownSphereDiameter, bool hasGuidance, bool enableAdapter);

        /// <summary>
        /// Restart the sphere compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="useKnownSphere">Use a known sphere as the master sphere.</param>
        /// <param name="knownSphereDiameter">Diameter of the known sphere.</param>
        /// <param name="hasGuidance">IProbe has guidance buttons.</param>
        /// <param name="enableAdapter">It is allowed to use probe adaptor.</param>
        Task ResetCompensation(string deviceSerialNumber, bool useKnownSphere, double knownSphereDiameter, bool hasGuidance, bool enableAdapter);

        /// <summary>
        /// Saves the current Sphere Compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="useKnownSphere">Use a known sphere as the master sphere.</param>
        /// <param name="knownSphereDiameter">Diameter of the known sphere.</param>
        Task SaveCompensation(string deviceSerialNumber, bool useKnownSphere, double knownSphereDiameter);

        /// <summary>
        /// Cancels the current sphere compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="disableGarroDexUpdates">Indicates if GarroDexUpdates should be disabled from inside this command.</param>
        /// <param name="pausing">Only stops the compensation: it stays on the arm with the points captured so far.</param>
        Task CancelCompensation(string deviceSerialNumber, bool disableGarroDexUpdates = true, bool pausing = false);

        /// <summary>
        /// Discards the last data point in the compensation scan.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task DiscardLastPoint(string deviceSerialNumber);

        /// <summary>
        /// Validate compensation points method according to the given probe tip seat type
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="compensationState">the current compensation state</param>
        /// <param name="pointToValidate">the garrodex data of the point to validate</param>
        /// <param name="probeSeat">the probe tip seat type</param>
        Task<ISphereCompensationValidation> ValidatePoint(string deviceSerialNumber, SphereCompensationState compensationState, IGarroDexUpdate pointToValidate, ProbeSeat probeSeat);

        /// <summary>
        /// Requests and returns the diameter of the master sphere when using a known sphere as a master sphere
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task<double?> GetKnownMasterSphereDiameter(string deviceSerialNumber);
    }
}
