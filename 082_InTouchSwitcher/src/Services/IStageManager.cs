/*
 * Stages an app version through the staging workflow, or stages a previous version again as a
 * rollback, with each call reporting an outcome enum.
 */
namespace InTouch.Switcher.Services;

public interface IStageManager
{
    Task<StageResult> Stage(string app, string version, string channel, Guid operationGuid, CancellationTokenSource cancellationTokenSource);
    Task<RollbackResult> RollBack(string app, string version, string channel, Guid operationGuid, CancellationTokenSource cancellationTokenSource);
}
