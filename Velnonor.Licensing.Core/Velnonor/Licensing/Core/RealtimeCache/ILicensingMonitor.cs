/*
 * Contract for the watcher of the licensing service. It exposes the current service status, one
 * handler property for each kind of change, an Invoke method to match each handler, and
 * UpdateAsync, which takes licence models.
 */
using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.Core.Monitor;

namespace Velnonor.Licensing.Core.RealtimeCache
{
    /// <summary>
    /// Watches the licensing service and reports licence and driver changes.
    /// </summary>
    public interface ILicensingMonitor
    {
        ServiceStatus ServiceStatus { get; }

        /// <summary>
        /// The handlers are settable properties, not events, so plain assignment replaces any
        /// handler set before, while += adds to it.
        /// </summary>
        EventHandler<LicensingChangeArgs> OnContainerAdded { get; set; }

        EventHandler<LicensingChangeArgs> OnContainerRemoved { get; set; }

        EventHandler<LicensingUpdateChangeArgs> OnContainerChanged { get; set; }

        EventHandler<ServiceStatus> OnServiceStateChanged { get; set; }

        Task UpdateAsync(IEnumerable<LicenseModel> models);

        void InvokeOnContainerAdded(LicensingChangeArgs licensingChangeArgs);

        void InvokeOnContainerRemoved(LicensingChangeArgs licensingChangeArgs);

        void InvokeOnContainerChanged(LicensingUpdateChangeArgs licensingUpdateChangeArgs);

        void InvokeOnDriverStateChanged(DriverStatus driverStatus);
    }
}
