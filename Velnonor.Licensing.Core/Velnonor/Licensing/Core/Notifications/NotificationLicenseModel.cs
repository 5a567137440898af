/*
 * Data a notification keeps about a licence. It is either the licence with its products, or, for a
 * change, the products split into added, updated and removed lists. Each product keeps the name,
 * expiry, access and terms that the details show.
 */
using Velnonor.Licensing.Core.Infrastructure;

namespace Velnonor.Licensing.Core.Notifications
{
    /// <summary>
    /// Licence as a notification keeps it.
    /// </summary>
    public class NotificationLicenseModel
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public bool IsRehostable { get; set; }

        public bool IsRemoteHost { get; set; }

        public bool IsUpdatable { get; set; }

        /// <summary>
        /// The list starts empty rather than null, so it can be enumerated without a null check
        /// unless a setter assigns null.
        /// </summary>
        public List<NotificationLicenseProductModel> Products { get; set; } = [];
    }

    /// <summary>
    /// Products added, updated and removed by a licence change.
    /// </summary>
    public class NotificationLicenseUpdateModel
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public bool IsRehostable { get; set; }

        /// <summary>
        /// All three lists start empty rather than null.
        /// </summary>
        public List<NotificationLicenseProductModel> ProductsAdded { get; set; } = [];

        public List<NotificationLicenseProductModel> ProductsUpdated { get; set; } = [];

        public List<NotificationLicenseProductModel> ProductsRemoved { get; set; } = [];
    }

    /// <summary>
    /// Accessibility and LicenseType use the same enums as the live feature model, so their values
    /// carry over without translation.
    /// </summary>
    public class NotificationLicenseProductModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public LicenseFeatureAccessibility Accessibility { get; set; }

        public LicenseModelType LicenseType { get; set; }

        public int? Concurrency { get; set; }

        public TimeSpan? TrialDuration { get; set; }
    }
}
