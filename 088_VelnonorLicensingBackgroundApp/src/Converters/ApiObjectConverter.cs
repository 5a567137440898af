/*
 * Converts licence data between the app's LicenseModel and the service's protobuf LicenseMsg.
 * ToDto passes the message to ModelConverter. ToApiObject builds the message field by field,
 * walking the products and then each product's features.
 */
using Velnonor.Licensing.BackgroundApp.Converters;
using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.Service.Library.Common;
using Google.Protobuf.WellKnownTypes;

// In the app's root namespace so that the monitor finds these conversions without a using.
namespace Velnonor.Licensing.BackgroundApp
{
    internal static class ApiObjectConverter
    {
        /// <summary>
        /// Licence container from the service's message (as the service-to-app calls convert it).
        /// </summary>
        internal static LicenseModel ToDto(this LicenseMsg apiObject) => ModelConverter.Convert(apiObject);

        /// <summary>
        /// Licence container as the service's message; values that are not set go back as the
        /// negative "not set" markers ModelConverter reads.
        /// </summary>
        internal static LicenseMsg ToApiObject(this LicenseModel model)
        {
            // Protobuf string fields reject null, so every nullable string is sent as an empty
            // string.
            var message = new LicenseMsg
            {
                Id = model.Id ?? string.Empty,
                Type = model.Type ?? string.Empty,
                VendorId = model.VendorId,
                IsLocked = model.IsLocked,
                IsRehostable = model.IsRehostable,
                HostName = model.HostName ?? string.Empty,
                UpdateStatus = model.UpdateStatus,
            };
            // Repeated fields have no setter, so products and features are appended with AddRange.
            message.Products.AddRange(model.Products.Select(product =>
            {
                var productMessage = new ProductMsg
                {
                    Id = product.Id,
                    Name = product.Name ?? string.Empty,
                    IsCommuter = product.IsCommuter,
                    MaxDetachDays = product.MaxDetachDays,
                    ParentId = product.ParentId,
                    ParentHostName = product.ParentHostName ?? string.Empty,
                    SeatsFree = product.SeatsFree,
                    IsLoggedIn = product.IsLoggedIn,
                };
                // A 2-day trial becomes 172800 seconds. Timestamp.FromDateTime accepts only UTC
                // DateTimes, hence ToUniversalTime; a missing date leaves the field unset.
                // Accessibility is cast through int, so both enums must share the same numeric
                // values. LicenseType travels as the enum member's name.
                productMessage.Features.AddRange(product.Features.Select(feature => new FeatureMsg
                {
                    Id = feature.Id,
                    Name = feature.Name ?? string.Empty,
                    Concurrency = feature.Concurrency ?? -1,
                    ExpirationDate = feature.ExpirationDate is { } date ? Timestamp.FromDateTime(date.ToUniversalTime()) : null,
                    Accessibility = (FeatureAccessibility)(int)feature.Accessibility,
                    LicenseType = feature.LicenseType.ToString(),
                    Detachable = feature.Detachable,
                    DetachEnabled = feature.DetachEnabled,
                    Usable = feature.Usable,
                    TrialDuration = feature.TrialDuration is { } trial ? (long)trial.TotalSeconds : -1,
                    LoginLimit = feature.LoginLimit,
                    LoginCount = feature.LoginCount,
                }));
                return productMessage;
            }));
            return message;
        }
    }
}
