using System.Collections.Generic;
using InTouch.App.Flow.ElevatedUpdates.Streams.Internal;

namespace InTouch.App.Flow.ElevatedUpdates.Services;

/// <summary>
/// i-FIX Plug-in setup controller.
/// </summary>
internal interface ISetupService
{
    /// <summary>
    /// Runs the InTouch elevated plug-in. For example, installation, uninstallation or update of plug-ins.
    /// </summary>
    /// <param name="pendingOperations">Array of operations to execute.</param>
    /// <returns>Bool with the success or failure of the operation.</returns>
    bool HostAsAdmin(IReadOnlyCollection<ElevatedUpdate> pendingOperations);
}
