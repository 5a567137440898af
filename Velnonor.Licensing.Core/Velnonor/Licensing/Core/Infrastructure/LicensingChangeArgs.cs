namespace Velnonor.Licensing.Core.Infrastructure
{
    public class LicensingChangeArgs : EventArgs
    {
        public IEnumerable<LicenseModel> Containers { get; set; } = [];
    }

    public class LicensingUpdateChangeArgs : EventArgs
    {
        public IEnumerable<LicenseContainerUpdate> Containers { get; set; } = [];
    }

    /// <summary>
    /// A licence container before and after a change.
    /// </summary>
    public class LicenseContainerUpdate
    {
        public LicenseModel Previous { get; set; }

        public LicenseModel Current { get; set; }
    }
}
