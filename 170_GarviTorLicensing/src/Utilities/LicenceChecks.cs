namespace GarviTor.Licensing.Utilities
{
    public static class LicenceChecks
    {
        /// <summary>
        /// True when the application's Wibu product may run for the binary release date; otherwise
        /// false with the reason.
        /// </summary>
        public static bool CheckLicensing(ApplicationLicenceInfo applicationLicenceInfo, string binaryReleaseDate, out string errorMessage)
        {
            return WibuLicensing.CanAccessProduct(WibuLicensing.FirmCode.Garvitor, applicationLicenceInfo.WibuProduct, binaryReleaseDate, out errorMessage);
        }
    }
}
