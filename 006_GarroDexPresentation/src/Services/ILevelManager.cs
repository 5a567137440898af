using System;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the GarroDex Level Manager methods and events.
    /// </summary>
    public interface ILevelManager : IDisposable
    {
        /// <summary>
        /// Raised when there is a level update.
        /// </summary>
        event EventHandler<LevelUpdateEventArgs> LevelUpdate;

        /// <summary>
        /// Start level.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute the command</param>
        Task<bool> Start(string deviceSerialNumber);

        /// <summary>
        /// Stop level.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute the command.</param>
        Task<bool> Stop(string deviceSerialNumber);

        /// <summary>
        /// Stop Level without validate errors or anything.
        /// Simply just stop the Level, would be used in a abort cases like a data received
        /// but undeIniitalized device or the user cancels the process.
        /// </summary>
        /// <param name="deviceSerialNumber">Device to execute the command.</param>
        Task StopWithNoReturnAndValidations(string deviceSerialNumber);
    }
}
