using System;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the GarroDex Base Deflection Manager methods and events.
    /// </summary>
    public interface IBaseDeflectionManager : IDisposable
    {
        /// <summary>
        /// Raised when there is a base deflection update showing the error.
        /// </summary>
        event EventHandler<BaseDeflectionUpdateEventArgs> BaseDeflectionUpdate;

        /// <summary>
        /// Raised when a new base deflection point is taken.
        /// </summary>
        event EventHandler<BaseDeflectionPointTakenEventArgs> BaseDeflectionPointTaken;

        /// <summary>
        /// Start base deflection.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute this command.</param>
        Task<bool> Start(string deviceSerialNumber);

        /// <summary>
        /// Stop base deflection.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute the command.</param>
        Task<bool> Stop(string deviceSerialNumber);

        /// <summary>
        /// Stop Base Deflection without validate errors or anything.
        /// Simply just stop the base deflection, would be used in a abort cases like a data received 
        /// but undeIniitalized device or the user cancels the process.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute the command.</param>
        Task StopWithNoReturnAndValidations(string deviceSerialNumber);
    }
}
