using System;
using System.Threading.Tasks;
using GarroDex.Interfaces;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the GarroDex Hole Compensation Manager methods and events.
    /// </summary>
    public interface IHoleCompensationManager : IDisposable
    {
        /// <summary>
        /// Raised when arm is aligned with the axis of the Hole for the second time.
        /// </summary>
        event EventHandler HoleCompensation7AxisRotationUpdate;

        /// <summary>
        /// Raised when arm is ready for use of Probe Adaptor.
        /// </summary>
        event EventHandler HoleCompensationProbeAdapterUpdate;

        /// <summary>
        /// Raised when the Hole compensation has been completed.
        /// </summary>
        event EventHandler HoleCompensationCompleted;

        /// <summary>
        /// Raised when an error message has appeared with more details about the condition of the device.
        /// </summary>
        event EventHandler<ErrorMsgEventArgs> HoleCompensationErrorMessage;

        /// <summary>
        /// Raised when a compensation point has been taken or taken with errors.
        /// </summary>
        event EventHandler<CompensationResultEventArgs> HoleCompensationResults;

        /// <summary>
        /// Raised when the device Hole compensation data has been updated.
        /// </summary>
        event EventHandler<HoleCompensationStateUpdatedEventArgs> HoleCompensationUpdated;

        /// <summary>
        /// Receive updated value from CmNativeHaleCompensationData regarding Six Axis Guided compensation.
        /// </summary>
        event EventHandler<HoleCompensationSixAxisGuidedUpdateEventArgs> HoleCompensationSixAxisGuidedUpdated;

        /// <summary>
        /// Starts a Hole compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="hasGuidance">IProbe has guidance buttons.</param>
        /// <param name="enableAdapter">It is allowed to use probe adaptor.</param>
        Task StartCompensation(string deviceSerialNumber, bool hasGuidance, bool enableAdapter);

        /// <summary>
        /// Restart the hole compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="hasGuidance">IProbe has guidance buttons.</param>
        /// <param name="enableAdapter">It is allowed to use probe adaptor.</param>
        Task ResetCompensation(string deviceSerialNumber, bool hasGuidance, bool enableAdapter);

        /// <summary>
        /// Saves the current Hole Compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task SaveCompensation(string deviceSerialNumber);

        /// <summary>
        /// Cancels the current Hole Compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="disableGarroDexUpdates">Indicates if GarroDexUpdates should be disabled from inside this command.</param>
        /// <param name="abortIfRecording">Aborts the compensation on the arm with the points it recorded; without it the compensation is only stopped and keeps them.</param>
        Task CancelCompensation(string deviceSerialNumber, bool disableGarroDexUpdates = true, bool abortIfRecording = true);

        /// <summary>
        /// Return probe vector projection angle of rotation as per the current  garrodex pose in compensation data
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="x">The X-coordinate of the current CMM point measurement.</param>
        /// <param name="y">The Y-coordinate of the current CMM point measurement.</param>
        /// <param name="z">The Z-coordinate of the current CMM point measurement.</param>
        /// <param name="a">The first x value in the current CMM orientation matrix.</param>
        /// <param name="b">The first y value in the current CMM orientation matrix.</param>
        /// <param name="c">The first z value in the current CMM orientation matrix.</param>
        Task<double?> GetProbeVectorProjectionAngle(string deviceSerialNumber, double x, double y, double z, double a, double b, double c);
    }
}
