using Velnonor.Licensing.Service.Library.Common;

namespace Velnonor.Licensing.Core.Infrastructure
{
    /// <summary>
    /// A licence container (key) as the service reports it.
    /// </summary>
    public class LicenseModel
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public int VendorId { get; set; }

        public bool IsLocked { get; set; }

        public bool IsRehostable { get; set; }

        public string HostName { get; set; }

        public IEnumerable<LicenseProductModel> Products { get; set; } = [];

        public LicenseUpdateStatus UpdateStatus { get; set; }
    }

    public class LicenseProductModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsCommuter { get; set; }

        public int MaxDetachDays { get; set; }

        public int ParentId { get; set; }

        public string ParentHostName { get; set; }

        public IEnumerable<LicenseFeatureModel> Features { get; set; } = [];

        public int SeatsFree { get; set; }

        public bool IsLoggedIn { get; set; }
    }

    public class LicenseFeatureModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>Null when the feature has no seat limit.</summary>
        public int? Concurrency { get; set; }

        /// <summary>Null when the feature does not expire.</summary>
        public DateTime? ExpirationDate { get; set; }

        public LicenseFeatureAccessibility Accessibility { get; set; }

        public LicenseModelType LicenseType { get; set; }

        public bool Detachable { get; set; }

        public bool DetachEnabled { get; set; }

        public bool Usable { get; set; }

        /// <summary>Null when the feature is no trial.</summary>
        public TimeSpan? TrialDuration { get; set; }

        public int LoginLimit { get; set; }

        public int LoginCount { get; set; }
    }

    /// <summary>
    /// Where a feature may be used from; same numbers as the service's FeatureAccessibility.
    /// </summary>
    public enum LicenseFeatureAccessibility
    {
        Local = 0,
        Network = 1,
        LocalAndNetwork = 2,
    }

    /// <summary>
    /// Licence terms of a feature, by the name the service sends.
    /// </summary>
    public enum LicenseModelType
    {
        Perpetual,
        Expiration,
        TimePeriod,
        Trial,
    }

    /// <summary>
    /// A product of a licence container, by ids.
    /// </summary>
    public class SimpleLicenseProduct
    {
        public SimpleLicenseProduct(string licenseId, int licenseProductId)
        {
            LicenseId = licenseId;
            LicenseProductId = licenseProductId;
        }

        public string LicenseId { get; }

        public int LicenseProductId { get; }
    }
}
