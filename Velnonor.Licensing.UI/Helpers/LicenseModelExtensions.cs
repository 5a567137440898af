using System;
using System.Linq;
using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.UI.ViewModels;

namespace Velnonor.Licensing.UI.Helpers
{
    public static class LicenseModelExtensions
    {
        /// <summary>
        /// A key whose host is another computer is remote; only a local key can be updated here.
        /// </summary>
        public static LicenseViewModel ToViewModel(this LicenseModel model)
        {
            var isRemoteHost = !string.IsNullOrEmpty(model.HostName)
                && !string.Equals(model.HostName, Environment.MachineName, StringComparison.OrdinalIgnoreCase);

            return new LicenseViewModel
            {
                Id = model.Id,
                Type = model.Type,
                IsRehostable = model.IsRehostable,
                IsRemoteHost = isRemoteHost,
                IsUpdatable = !isRemoteHost,
                Products = model.Products.Select(p => p.ToViewModel()).ToList(),
            };
        }

        /// <summary>
        /// A product shows the terms of its features: the earliest expiry, the smallest seat
        /// count and trial, and the first feature's accessibility and licence type.
        /// </summary>
        public static LicenseProductViewModel ToViewModel(this LicenseProductModel model)
        {
            var features = model.Features.ToList();
            var first = features.FirstOrDefault();

            return new LicenseProductViewModel
            {
                Id = model.Id,
                Name = model.Name,
                ExpirationDate = features.Min(f => f.ExpirationDate),
                Concurrency = features.Min(f => f.Concurrency),
                TrialDuration = features.Min(f => f.TrialDuration),
                Accessibility = first?.Accessibility ?? default,
                LicenseType = first?.LicenseType ?? default,
                Features = model.Features,
                IsLoggedIn = model.IsLoggedIn,
            };
        }
    }
}
