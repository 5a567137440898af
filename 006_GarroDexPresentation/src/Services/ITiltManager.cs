using System;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the GarroDex Tilt Manager methods and events.
    /// </summary>
    public interface ITiltManager : IDisposable
    {
        /// <summary>
        /// Raised when the GarroDex tip is out of the acceptable range.
        /// </summary>
        event EventHandler<TiltUpdateEventArgs> TiltUpdate;

        /// <summary>
        /// Starts the garrodex's tilt.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute the command.</param>
        Task<bool> Start(string deviceSerialNumber);

        /// <summary>
        /// Stop the GarroDex Tilt functionality, without validate errors or anything.
        /// Simply just stop the tilt, would be used in a abort cases like a data received 
        /// but undeIniitalized device or the user cancels the process.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute the command.</param>
        Task StopWithNoReturnAndValidations(string deviceSerialNumber);

        /// <summary>
        /// Stops the garrodex's tilt.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute the command.</param>
        Task<bool> Stop(string deviceSerialNumber);

        /// <summary>
        /// Resets the garrodex's tilt.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute the command.</param>
        Task<bool> Reset(string deviceSerialNumber);
    }
}
