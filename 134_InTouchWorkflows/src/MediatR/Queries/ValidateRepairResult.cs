namespace InTouch.Workflows.MediatR.Queries
{
    public enum ValidateRepairResult
    {
        /// <summary>
        /// The first value allows repair. Healing blocks it through HealingIsRunning, separately
        /// from other running operations.
        /// </summary>
        CanProceedWithReapir,
        AppNameInvalid,
        VersionIsMandatoryWhenChannelIsSet,
        AppIsNotInstalled,
        VersionIsNotInstalled,
        AppIsRunning,
        OnGoingOperation,
        HealingIsRunning
    }
}
