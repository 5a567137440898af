using System;
using System.Threading.Tasks;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Probe.Calibration;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the Space Window Manager Methods and events.
    /// </summary>
    public interface ISpatManager : IDisposable
    {
        /// <summary>
        /// Raised when the Space Bar Test has been completed.
        /// </summary>
        event EventHandler SpatCompleted;

        /// <summary>
        /// Raised when an error message has appeared with more details about the condition of the device.
        /// </summary>
        event EventHandler<ErrorMsgEventArgs> SpatErrorMessage;

        /// <summary>
        /// Raised when an instantaneous space test point point have been process or tasked with errors.
        /// </summary>
        event EventHandler<EventArgs<SpatResult>> SpatResults;

        /// <summary>
        /// Raised when there is an update in the space bar test, this event provides state conditions.
        /// </summary>
        event EventHandler<ArmCompensationStateChangedEventArgs> SpatUpdate;

        /// <summary>
        /// Start a space bar test.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task StartTest(string deviceSerialNumber);

        /// <summary>
        /// Reset the space bar taken data points.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task ResetTest(string deviceSerialNumber);

        /// <summary>
        /// Stops the space bar test (and cancels it).
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task CancelTest(string deviceSerialNumber);
    }
}
