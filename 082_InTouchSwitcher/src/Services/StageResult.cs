/*
 * Staging outcomes are used directly as exit codes; Success, 0, is printed in green, and only
 * FailedToStage leads to rollback.
 */
using System.ComponentModel;

namespace InTouch.Switcher.Services;

public enum StageResult
{
    [Description("New version staged with success")]
    Success = 0,

    [Description("Failed to load manifest for new version")]
    FailedToLoadManifest = 1,

    [Description("Application target version is not installed")]
    ApplicationIsNotInstalled = 2,

    [Description("Failed to Stage")]
    FailedToStage = 3
}
