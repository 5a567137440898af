/*
 * Creates or removes the shortcut items of a manifest, with a repair flag used when creating.
 */
using System.Threading;
using InTouch.DataServicesClient.DTOs.Manifests;

namespace InTouch.Workflows.Services.Shortcuts
{
    public interface IShortcutCoordinator
    {
        void EnsureShortcutItems(Manifest manifest, bool isRepairing, CancellationToken token);

        void RemoveShortcutItems(Manifest manifest);
    }
}
