using System;
using System.Threading.Tasks;
using GarroDex.Interfaces;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the GarroDex Laser Line Probe Plane Compensation Manager methods and events.
    /// </summary>
    public interface ILlpPlaneCompensationManager : IDisposable
    {
        /// <summary>
        /// Raised when the Plane compensation has been completed.
        /// </summary>
        event EventHandler CompensationCompleted;

        /// <summary>
        /// Raised when a compensation point has been taken or taken with errors.
        /// </summary>
        event EventHandler<CompensationResultEventArgs> CompensationResults;

        /// <summary>
        /// Raised when there is an update in the Plane Compensation, this event provides state conditions.
        /// </summary>
        event EventHandler<LaserLineProbePlaneCompensationUpdateEventArgs> CompensationUpdate;

        /// <summary>
        /// Start a Laser Line Probe Plane compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        /// <param name="planeDetails">Details about the Plane type, square size, height, etc.</param>
        /// <param name="guidance">guidances.</param>
        Task Start(string deviceSerialNumber, IPlaneInfo planeDetails, bool guidance);

        /// <summary>
        /// Stop the current LLP compensation and does not save it.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task Cancel(string deviceSerialNumber);

        /// <summary>
        /// Reset the Capture data state.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task Reset(string deviceSerialNumber);

        /// <summary>
        /// Saves the current LLP Plane Compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task Save(string deviceSerialNumber);
    }
}
