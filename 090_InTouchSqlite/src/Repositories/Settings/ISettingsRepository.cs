/*
 * Settings as typed read-write properties: an update timeout and five on/off switches.
 */
namespace InTouch.Sqlite.Repositories.Settings;

public interface ISettingsRepository
{
    TimeSpan UpdateTimeout { get; set; }
    bool UpdatesEnabled { get; set; }
    bool HealRepositoryEnabled { get; set; }
    bool PurgeInvalidFilesEnabled { get; set; }
    bool PurgeOrphanFilesEnabled { get; set; }
    bool UseCachingEnabled { get; set; }

}
