using System.Threading.Tasks;

namespace GarroDex.Presentation.Interfaces
{
    public interface IBluetoothPortSelector: INetworkDevice
    {
        /// <summary>
        /// The bool reports whether a COM port connection was made.
        /// </summary>
        Task<bool> TryToConnectToComPort();

        /// <summary>
        /// Refresh the list of Com ports available to use and tests them to make sure we have latest information.
        /// </summary>
        Task<bool> RefreshAvailablePorts();
    }
}
