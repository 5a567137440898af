namespace InTouch.Workflows.MediatR.Queries
{
    public enum ValidateInstallResult
    {
        /// <summary>
        /// Only the first value allows installation. Installing, Staging and OnGoingOperation
        /// report work already in progress for the app.
        /// </summary>
        CanProceedWithInstallation,
        AppNameInvalid,
        VersionInvalid,
        ChannelInvalid,
        AlreadyInstalled,
        HigherVersionAlreadyInstalled,
        ManifestNotFound,
        VersionDowngradeRejected,
        Installing,
        Staging,
        RestartRequired,
        OnGoingOperation
    }
}
