/*
 * Rollback outcomes use codes 10 to 14, separate from StageResult's 0 to 3, so the exit code alone
 * shows whether a rollback ran. The descriptions become the console messages.
 */
using System.ComponentModel;

namespace InTouch.Switcher.Services;

public enum RollbackResult
{
    [Description("Failed to revert staging for previous version")]
    FailedToRollBack = 10,

    [Description("Failed to stage new version but successfully staged previous")]
    RolledBackWithSuccess = 11,

    [Description("Failed to revert to previous version")]
    NoVersionToRollBack = 12,

    [Description("Failed to load manifest for previous version")]
    FailedToLoadManifest = 13,

    [Description("Application previous version is not installed")]
    ApplicationIsNotInstalled = 14
}
