/*
 * Reports a pending Windows restart when either of two marker keys exists. Only their presence is
 * checked, not their values, and the paths are given relative to the local machine hive.
 */
using System.Collections.Generic;
using System.Linq;

namespace InTouch.Bootstrap.Services.Adapters;

public class WindowsUpdateAdapter : IWindowsUpdatesAdapter
{
    private readonly IRegistryAdapter _registryAdapter;

    private static readonly List<string> _registryValidationKeys =
    [
        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Component Based Servicing\\RebootPending",
        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate\\Auto Update\\RebootRequired",
    ];

    public WindowsUpdateAdapter(IRegistryAdapter registryAdapter)
    {
        _registryAdapter = registryAdapter;
    }

    public bool RebootPending()
    {
        return _registryValidationKeys.Any(keyPath => _registryAdapter.KeyExists(keyPath));
    }
}
