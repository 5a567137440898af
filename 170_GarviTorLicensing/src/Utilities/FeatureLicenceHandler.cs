namespace GarviTor.Licensing.Utilities
{
    /// <summary>
    /// Decides whether an application with a user interface may run.
    /// </summary>
    public abstract class FeatureLicenceHandler
    {
        protected FeatureLicenceHandler(ApplicationLicenceInfo applicationLicenceInfo)
        {
            ApplicationLicenceInfo = applicationLicenceInfo;
        }

        protected ApplicationLicenceInfo ApplicationLicenceInfo { get; }

        /// <summary>
        /// True when licensed; the error says why not, the warning tells of an expiry that is due.
        /// </summary>
        public abstract bool IsLicenceValid(out string errorMessage, out string warningMessage);
    }

    /// <summary>
    /// The licence of the application's Wibu product for this binary's release date.
    /// </summary>
    public class WibuFeatureLicenceHandler : FeatureLicenceHandler
    {
        private readonly string m_TrustedStorage;

        /// <param name="trustedStorage">Folder of the former licensing; not read.</param>
        public WibuFeatureLicenceHandler(ApplicationLicenceInfo applicationLicenceInfo, string trustedStorage) : base(applicationLicenceInfo)
        {
            m_TrustedStorage = trustedStorage;
        }

        public override bool IsLicenceValid(out string errorMessage, out string warningMessage)
        {
            warningMessage = string.Empty;

            if (!LicenceChecks.CheckLicensing(ApplicationLicenceInfo, AppLicensingProperties.ReleaseDate, out errorMessage))
            {
                return false;
            }

            warningMessage = WibuLicensing.GetExpirationWarningIfSoon(WibuLicensing.FirmCode.Garvitor, ApplicationLicenceInfo.WibuProduct);
            return true;
        }
    }
}
