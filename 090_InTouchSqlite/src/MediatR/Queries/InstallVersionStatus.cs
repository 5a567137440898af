namespace InTouch.Sqlite.MediatR.Queries
{
    /// <summary>
    /// Result of checking whether a version may be installed given the versions already present.
    /// </summary>
    public enum InstallVersionStatus
    {
        CanInstall,
        AlreadyInstalled,
        HigherVersionInstalled,
        DowngradeRejected,
        /// <summary>
        /// The names the install validation reads for <see cref="DowngradeRejected"/> and
        /// <see cref="HigherVersionInstalled"/>.
        /// </summary>
        LowerVersion = DowngradeRejected,
        HigherAlreadyInstalled = HigherVersionInstalled
    }
}
