/*
 * Turns the manifest's bundle map into a list of app payloads and sorts them against the versions
 * installed on the machine. The constructor takes only the first bundle key, checks each
 * "name|version|channel" entry, then calls RefreshAppsState. That method asks InTouchService for
 * each app's installed version and rebuilds the installed, installable, updatable and repairable
 * lists. Each list setter raises change notifications so bound views update, and the installed
 * setter also raises the three derived install-state flags. RefreshAppsState can be called again
 * later to re-read installed versions.
 */
using InTouch.Bootstrap.WPF;
using Velnonor.Logging;
using Semver;

namespace InTouch.Bootstrap.Services;

internal class BundleManager : PropertyChangedBase, IBundleManager
{
    public BundleManager(Dictionary<string, IEnumerable<string>> bundles, ILogger logger)
    {
        // Dictionary key order decides which bundle counts as first; Name is null when the map is
        // empty.
        Name = bundles.Keys.FirstOrDefault();

        if (bundles.Keys.Count > 1)
        {
            logger.Warn($"Multiple bundles are not supported yet, just the first will be used {Name}");
        }

        Apps = !string.IsNullOrWhiteSpace(Name)
            ? bundles[Name].Select(s =>
            {
                var parts = s.Split('|');

                // For example "App|1.2.0|Stable" gives three parts, while "App|1.2.0" or an extra
                // '|' throws and aborts the whole constructor; an empty middle part is allowed.
                if (parts.Length != 3)
                {
                    var message = "Bundle app invalid format: <AppName>|<AppVersion>|<Channel>";
                    logger.Error(message);
                    throw new InvalidOperationException(message);
                }

                // An empty version is accepted and later treated as no target version; a non-empty
                // one must parse as SemVer with the Any style, or construction fails.
                if (!string.IsNullOrWhiteSpace(parts[1]) && !SemVersion.TryParse(parts[1], SemVersionStyles.Any, out _))
                {
                    var message =
                        $"Bundle app version for {parts[0]} is invalid";
                    logger.Error(message);
                    throw new InvalidOperationException(message);
                }

                return new Payload { AppName = parts[0], Version = parts[1], Channel = parts[2] };
            }).ToList()
            : Array.Empty<Payload>();

        // False both when there is no bundle name and when the bundle lists no apps.
        IsDefined = Apps.Any();

        logger.Debug(IsDefined
            ? $"Loaded Bundle configurations for {Name}"
            : "No bundle configurations found");

        RefreshAppsState();
    }

    public bool IsDefined { get; }

    public string? Name { get; }

    /// <summary>
    /// Needs at least one app, so an empty bundle is never fully installed.
    /// </summary>
    public bool FullyInstalled => Apps.Count > 0 && AppsAlreadyInstalled.Count == Apps.Count;

    /// <summary>
    /// Also true when every app is installed, so it overlaps with FullyInstalled.
    /// </summary>
    public bool PartiallyInstalled => AppsAlreadyInstalled.Any();

    /// <summary>
    /// Like FullyInstalled, false for an empty bundle even though nothing is installed.
    /// </summary>
    public bool NotInstalled => Apps.Count > 0 && AppsAlreadyInstalled.Count == 0;

    public bool SingleApp => Apps.Count == 1;

    public IReadOnlyCollection<Payload> Apps { get; }

    private IReadOnlyCollection<Payload> _appsAlreadyInstalled;
    public IReadOnlyCollection<Payload> AppsAlreadyInstalled
    {
        get => _appsAlreadyInstalled;
        private set
        {
            _appsAlreadyInstalled = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(FullyInstalled));
            NotifyOfPropertyChange(nameof(PartiallyInstalled));
            NotifyOfPropertyChange(nameof(NotInstalled));
        }
    }

    private IReadOnlyCollection<Payload> _appsAvailableForInstall;
    public IReadOnlyCollection<Payload> AppsAvailableForInstall
    {
        get => _appsAvailableForInstall;
        private set
        {
            _appsAvailableForInstall = value;
            NotifyOfPropertyChange();
        }
    }

    private IReadOnlyCollection<Payload> _appsAvailableForUpdate;
    public IReadOnlyCollection<Payload> AppsAvailableForUpdate
    {
        get => _appsAvailableForUpdate;
        private set
        {
            _appsAvailableForUpdate = value;
            NotifyOfPropertyChange();
        }
    }

    private IReadOnlyCollection<Payload> _appsAvailableForRepair;
    public IReadOnlyCollection<Payload> AppsAvailableForRepair
    {
        get => _appsAvailableForRepair;
        private set
        {
            _appsAvailableForRepair = value;
            NotifyOfPropertyChange();
        }
    }

    public void RefreshAppsState()
    {
        var state = Apps.Select(payload =>
            {
                // Every non-empty payload version is parsed with the Any style, matching the check done at
                // construction.
                var version = string.IsNullOrWhiteSpace(payload.Version) ? null : SemVersion.Parse(payload.Version, SemVersionStyles.Any);
                // A null result means the app is not installed; any non-null string must parse, or
                // SemVersion.Parse throws out of the refresh.
                var installed = InTouchService.VersionFor(payload.AppName);
                var installedVersion = installed is null ? null : SemVersion.Parse(installed, SemVersionStyles.Any);
                return (payload, version, installedVersion);
            })
            .ToList();

        AppsAlreadyInstalled = state
            .Where(t => t.installedVersion is not null)
            .Select(t => t.payload)
            .ToList();

        AppsAvailableForInstall =  state
            .Where(t => t.installedVersion is null)
            .Select(t => t.payload)
            .ToList();

        // Needs a known target version with higher precedence than the installed one, e.g. 1.3.0
        // over 1.2.0; payloads without a version never count as updates.
        AppsAvailableForUpdate = state
            .Where(t => t.installedVersion is not null && t.version is not null && t.version.ComparePrecedenceTo(t.installedVersion) > 0)
            .Select(t => t.payload)
            .ToList();

        // Only entries whose target equals the installed version count; a payload with no version
        // never matches, since installedVersion is non-null here.
        AppsAvailableForRepair = state
            .Where(t => t.installedVersion is not null && t.version == t.installedVersion)
            .Select(t => t.payload)
            .ToList();

    }
}
