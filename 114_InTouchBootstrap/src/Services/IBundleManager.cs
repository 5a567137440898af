/*
 * Describes a bundle of apps and their install state, split into installed apps and apps available
 * for install, update or repair. SetupRunnerViewModel calls RefreshAppsState before rerunning its
 * flow selection and reads NotInstalled to choose the install wizard.
 */
using System.Collections.Generic;

namespace InTouch.Bootstrap.Services
{
    public interface IBundleManager
    {
        bool IsDefined { get; }
        string Name { get; }
        bool FullyInstalled { get; }
        bool PartiallyInstalled { get; }
        bool NotInstalled { get; }
        bool SingleApp { get; }
        IReadOnlyCollection<Payload> Apps { get; }
        IReadOnlyCollection<Payload> AppsAlreadyInstalled { get; }
        IReadOnlyCollection<Payload> AppsAvailableForInstall { get; }
        IReadOnlyCollection<Payload> AppsAvailableForUpdate { get; }
        IReadOnlyCollection<Payload> AppsAvailableForRepair { get; }
        void RefreshAppsState();
    }
}
