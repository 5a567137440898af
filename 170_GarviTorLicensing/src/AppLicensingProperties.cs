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
        #endregion "Public Members"
    }

    #endregion AppLicensingProperties
}
