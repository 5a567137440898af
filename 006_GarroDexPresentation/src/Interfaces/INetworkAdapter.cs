/*
 * Contract for a network adapter that exposes its description and an asynchronous list of its
 * network devices.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Provides Network information.
    /// </summary>
    public interface INetworkAdapter
    {
        string AdapterDescription { get; }
        Task<IEnumerable<INetworkDevice>> GetDevicesList();
    }
}
