/*
 * Contract for reading and changing service settings: an update timeout in seconds, automatic
 * updates, a trigger for all updates, and toggles for repository, invalid-file and orphan-file
 * healing and caching. Each toggle has enable, disable and query methods, and each query takes
 * allowFailure, which defaults to false.
 */
namespace InTouch.Client.Clients.Settings;

public interface ISettingsClient
{
    Task SetUpdateTimeout(int secondsTimeout);

    Task<int> GetUpdateTimeout();

    Task EnableAutomaticUpdates();

    Task DisableAutomaticUpdates();

    Task<bool> AutomaticUpdatesEnabled(bool allowFailure = false);

    Task TriggerAllUpdates();

    Task EnableRepositoryHealing();

    Task DisableRepositoryHealing();

    Task<bool> RepositoryHealingEnabled(bool allowFailure = false);

    Task EnableInvalidFilesHealing();

    Task DisableInvalidFilesHealing();

    Task<bool> InvalidFilesHealingEnabled(bool allowFailure = false);

    Task EnableOrphanFilesHealing();

    Task DisableOrphanFilesHealing();

    Task<bool> OrphanFilesHealingEnabled(bool allowFailure = false);

    Task EnableUseCaching();

    Task DisableUseCaching();

    Task<bool> UseCachingEnabled(bool allowFailure = false);
}
