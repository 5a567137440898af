using System;
using System.Threading.Tasks;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Probe.Calibration;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the GarroDex User Compensation Manager methods and events.
    /// </summary>
    public interface IArmCompensationManager : IDisposable
    {
        /// <summary>
        /// Raised when the user compensation has been completed.
        /// </summary>
        event EventHandler UserCompensationCompleted;

        /// <summary>
        /// Raised when an error message has appeared with more details about the condition of the device.
        /// </summary>
        event EventHandler<ErrorMsgEventArgs> UserCompensationErrorMessage;

        /// <summary>
        /// Raised when user compensation results are available.
        /// </summary>
        event EventHandler<EventArgs<ArmCompensationResult>> UserCompensationResults;

        /// <summary>
        /// Raised when there is an update in the user compensation, this event provides state conditions.
        /// </summary>
        event EventHandler<ArmCompensationStateChangedEventArgs> UserCompensationUpdate;

        /// <summary>
        /// Starts a user compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task StartCompensationAsync(string deviceSerialNumber);

        /// <summary>
        /// Saves the current user compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task SaveCompensationAsync(string deviceSerialNumber);

        /// <summary>
        /// Cancels the current user compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task CancelCompensationAsync(string deviceSerialNumber);

        /// <summary>
        /// Restarts the user compensation.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task ResetCompensationAsync(string deviceSerialNumber);
    }
}
