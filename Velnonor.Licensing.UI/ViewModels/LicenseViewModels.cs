/*
 * Plain display records for licences, their products and the chooser's rows, filled by the
 * ToViewModel extensions and by the licence chooser. They raise no change notifications, so a
 * property set after binding is not shown.
 */
using System;
using System.Collections.Generic;
using Velnonor.Licensing.Core.Infrastructure;

namespace Velnonor.Licensing.UI.ViewModels
{
    public class LicenseViewModel
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public bool IsRehostable { get; set; }

        public bool IsRemoteHost { get; set; }

        public bool IsUpdatable { get; set; }

        /// <summary>
        /// Defaults to empty, so a licence without products still enumerates.
        /// </summary>
        public IEnumerable<LicenseProductViewModel> Products { get; set; } = [];
    }

    public class LicenseProductViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public LicenseFeatureAccessibility Accessibility { get; set; }

        public LicenseModelType LicenseType { get; set; }

        /// <summary>
        /// The smallest seat count over the product's features, as ToViewModel computes it.
        /// </summary>
        public int? Concurrency { get; set; }

        public TimeSpan? TrialDuration { get; set; }

        public IEnumerable<LicenseFeatureModel> Features { get; set; } = [];

        public bool IsLoggedIn { get; set; }
    }

    public class SimpleLicenseProductViewModel
    {
        public string LicenseId { get; set; }

        public int LicenseProductId { get; set; }

        public string ProductName { get; set; }
    }
}
