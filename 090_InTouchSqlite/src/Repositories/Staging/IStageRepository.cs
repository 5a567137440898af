/*
 * Tracks staging of app versions by channel: starting, updating and removing staging status, and
 * answering whether a version may be staged, whether related apps are satisfied and whether an
 * attempt is the last. GetStagedApplications defaults app to an empty string,
 * GetLastUnstagedVersion may return null, and GetStagingRecordsToRevert returns a current and last
 * version pair.
 */
using InTouch.Domain;

namespace InTouch.Sqlite.Repositories.Staging;

public interface IStageRepository
{
    StageStatus GetStagingStatus(string app, string version, string channel);
    ICollection<StagingResume> GetStagedApplications(string app = "");
    bool IsStagedVersionHigherOrEqual(string app, string version);
    Task UpdateStagingStatus(string app, string version, string channel, StageStatus newStatus);
    Task StartStagingVersion(string app, string version, string channel);
    bool RelatedAppsRequirementsFulfilled(string app, string version);
    bool CanStageVersion(string app, string version);
    bool IsLastStagingAttempt(string app, string version, string channel);
    StagingResume? GetLastUnstagedVersion(string app);
    ICollection<(string Version, string Channel, bool Staged)> GetVersionToRepair(string app, string version);
    Task RemoveStageInfo(string app, string version);
    (StagingResume CurrentVersion, StagingResume LastVersion) GetStagingRecordsToRevert(string app);
}
