namespace InTouch.Domain
{
    /// <summary>
    /// Names for installed-version statuses as the staging queries read them: an untouched
    /// version is one fully installed and not in the middle of another operation.
    /// </summary>
    public static class InstalledVersionStatus
    {
        public const InstallationStatus Untouched = InstallationStatus.Installed;
    }
}
