namespace GarviTor.Licensing.AuthenticatorLicensing
{
    public enum LICENSE_STATUS
    {
        LicenseOK,
        PLInvalidLicenceKey
    }

    /// <summary>
    /// Settings of the licence-server licensing (LicServ3). The licence server is not part of
    /// this build, so a check through it is refused.
    /// </summary>
    public static class AuthenticatorLicensing
    {
        public static string ReleaseDate { get; set; }

        public static bool PipMode { get; set; }

        public static string ApplicationPackageName { get; set; }

        public static string ApplicationReleaseDate { get; private set; }

        public static string ApplicationName { get; private set; }

        public static void ConfigureNewLicensing(string applicationReleaseDate, string applicationName)
        {
            ApplicationReleaseDate = applicationReleaseDate;
            ApplicationName = applicationName;
        }

        /// <summary>
        /// Always refused: no licence server is reachable from this build.
        /// </summary>
        public static bool CheckLicence(LICENSE_STATUS invalidLicenseStatus, out string errorMessage)
        {
            errorMessage = $"No licence server is available to licence {ApplicationName ?? ApplicationPackageName} ({invalidLicenseStatus}).";
            return false;
        }
    }
}
