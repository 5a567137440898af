namespace GarviTor.Licensing
{   
    #region AppLicensingProperties

    public static class AppLicensingProperties
    {
        #region "Private Members"

        #endregion "Private Members"
        #region "Public Members"
        /// <summary>
        /// Fixed ISO 8601 date string; any code parsing it must expect the "yyyy-MM-dd" format.
        /// </summary>
        public static string ReleaseDate { get; } = "2026-01-29";

        /// <summary>
        /// The name of the running application (its entry assembly).
        /// </summary>
        public static string AppName { get; } = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "GarviTor";

        /// <summary>
        /// Whether applications are licensed through the licence server (LicServ3) rather than the
        /// classic licence.
        /// </summary>
        public static bool LicSrv3Active { get; } = false;

        /// <summary>
        /// The release date the licence server judges this application by.
        /// </summary>
        public static string PreOrPost2023AppReleaseDate { get; } = ReleaseDate;
        #endregion "Public Members"
    }

    #endregion AppLicensingProperties
}
