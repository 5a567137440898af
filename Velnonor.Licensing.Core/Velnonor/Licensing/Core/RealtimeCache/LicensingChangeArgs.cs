/*
 * Event data for the monitor: added or removed containers, or before-and-after pairs for changed
 * ones; both lists start empty.
 */
using Velnonor.Licensing.Core.Infrastructure;

namespace Velnonor.Licensing.Core.RealtimeCache
{
    public class LicensingChangeArgs : EventArgs
    {
        public IEnumerable<LicenseModel> Containers { get; set; } = [];
    }

    public class LicensingUpdateChangeArgs : EventArgs
    {
        public IEnumerable<LicenseContainerUpdate> Containers { get; set; } = [];
    }
}
