using System;
using System.Threading.Tasks;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the GarroDex Hard Probe (2mm) Plane Compensation Manager methods and events.
    /// </summary>
    public interface IHardProbePlaneCompensationManager : IDisposable
    {
        /// <summary>
        /// Raised when the hard probe plane compensation has been completed.
        /// </summary>
        event EventHandler HardProbePlaneCompensationCompleted;

        /// <summary>
        /// Raised when an error message has appeared with more details about the condition of the device.
        /// </summary>
        event EventHandler<ErrorMsgEventArgs> HardProbePlaneCompensationErrorMessage;

        /// <summary>
        /// Raised when a compensation point has been taken or taken with errors.
        /// </summary>
        event EventHandler<HardProbePlaneCompensationResultEventArgs> HardProbePlaneCompensationResults;

        /// <summary>
        /// Raised when there is an update in the Plane Compensation, this event provides state conditions.
        /// </summary>
        event EventHandler<EventArgs<int>> HardProbePlaneCompensationUpdate;

        /// <summary>
        /// Start a hard probe plane compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task Start(string deviceSerialNumber);

        /// <summary>
        /// Stop the current hard probe plane compensation and does not save it.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task Cancel(string deviceSerialNumber);

        /// <summary>
        /// Reset the Capture data state.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task Reset(string deviceSerialNumber);

        /// <summary>
        /// Completes the current hard probe plane compensation data collection.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task<bool> CompleteDataCollection(string deviceSerialNumber);

        /// <summary>
        /// Completes the current hard probe plane compensation compensation calculation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task CompleteCompensation(string deviceSerialNumber);

        /// <summary>
        /// Discards the last data point in the compensation scan.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task DiscardLastPoint(string deviceSerialNumber);

        /// <summary>
        /// Returns the plane description held for this device's hard probe plane compensation.
        /// </summary>
        Task<IPlaneInfo> GetPlaneInfo(string deviceSerialNumber);

        /// <summary>
        /// Stores the plane description that the compensation uses for this device.
        /// </summary>
        Task SetPlaneInfo(string deviceSerialNumber, IPlaneInfo planeInfo);
    }
}
