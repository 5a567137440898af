namespace GarviTor.Licensing.Utilities
{
    /// <summary>
    /// A processing step that runs only when its product is licensed.
    /// </summary>
    public abstract class LicensedProcessor<T>
    {
        private readonly ApplicationLicenceInfo m_ApplicationLicenceInfo;

        protected LicensedProcessor(ApplicationLicenceInfo applicationLicenceInfo)
        {
            m_ApplicationLicenceInfo = applicationLicenceInfo;
        }

        /// <summary>
        /// Checks the licence for the binary release date, then processes the data. The trusted
        /// storage folder belongs to the former licensing and is not read.
        /// </summary>
        public bool DoProcessing(string trustedStorage, string binaryReleaseDate, ref T data, ref string errorMessage)
        {
            if (!LicenceChecks.CheckLicensing(m_ApplicationLicenceInfo, binaryReleaseDate, out errorMessage))
            {
                errorMessage = "Cannot process due to licensing issue: " + errorMessage;
                return false;
            }

            return DoProcessing(ref data, out errorMessage);
        }

        protected abstract bool DoProcessing(ref T data, out string errorMessage);
    }
}
