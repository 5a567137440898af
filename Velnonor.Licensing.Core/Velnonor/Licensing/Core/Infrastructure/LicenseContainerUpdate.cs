namespace Velnonor.Licensing.Core.Infrastructure
{
    /// <summary>
    /// A licence container before and after a change.
    /// </summary>
    public class LicenseContainerUpdate
    {
        public LicenseModel Previous { get; set; }

        public LicenseModel Current { get; set; }
    }
}
