/*
 * Maps protobuf messages from the licensing service into the app's progress, license, product and
 * feature models, and maps simple license-product identifiers back into protobuf messages.
 * Converting a license converts each of its products, and each product converts each of its
 * features, so one call translates a whole license tree. The product and feature sequences passed
 * to the models are LINQ Select projections, which run their conversions when enumerated.
 */
using Velnonor.Licensing.BackgroundApp.Models;
using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.Service.Library.Common;
using Google.Protobuf.WellKnownTypes;
using Velnonor.Licensing.UI.ViewModels;
using System;
using System.Linq;
using ServerToApp = Velnonor.Licensing.Service.Library.ServerToApp;

namespace Velnonor.Licensing.BackgroundApp.Converters
{
    static class ModelConverter
    {
        /// <summary>
        /// Only the message type needs translating between the two enums; percentage and message
        /// are copied as they are.
        /// </summary>
        internal static ProgressState Convert(this ServerToApp.ProgressState apiObject)
        {
            ProgressMessageType progressMessageType = ProgressMessageType.None;

            // Any message type not listed here keeps the None default set above, so a new
            // service-side value shows as a plain message rather than failing.
            switch (apiObject.MessageType)
            {
                case ServerToApp.ProgressMessageType.None: progressMessageType = ProgressMessageType.None; break;
                case ServerToApp.ProgressMessageType.Info: progressMessageType = ProgressMessageType.Info; break;
                case ServerToApp.ProgressMessageType.Error: progressMessageType = ProgressMessageType.Error; break;
            }

            // Progress coming from the service never asks for the window to be closed.
            return new ProgressState(apiObject.Percentage, apiObject.Message, progressMessageType, closeWindow: false);
        }

        /// <summary>
        /// Copies the license fields and nests the product conversion; the Products value is a
        /// deferred projection over the message's product list.
        /// </summary>
        internal static LicenseModel Convert(this LicenseMsg apiObject)
        {
            return new LicenseModel()
            {
                Id = apiObject.Id,
                Type = apiObject.Type,
                IsLocked = apiObject.IsLocked,
                IsRehostable = apiObject.IsRehostable,
                HostName = apiObject.HostName,
                Products = apiObject.Products.Select(x => Convert(x)),
            };
        }

        /// <summary>
        /// Same shape as the license conversion: scalar fields are copied and Features is a
        /// deferred projection through the feature conversion.
        /// </summary>
        internal static LicenseProductModel Convert(this ProductMsg apiObject)
        {
            return new LicenseProductModel()
            {
                Id = apiObject.Id,
                Name = apiObject.Name,
                IsCommuter = apiObject.IsCommuter,
                MaxDetachDays = apiObject.MaxDetachDays,
                ParentId = apiObject.ParentId,
                ParentHostName = apiObject.ParentHostName,
                Features = apiObject.Features.Select(x =>  Convert(x)),
                SeatsFree = apiObject.SeatsFree,
                IsLoggedIn = apiObject.IsLoggedIn
            };
        }

        /// <summary>
        /// Turns the service's negative sentinels into nulls or zeros and converts the wire types
        /// (timestamp, enum numbers, enum names, seconds) into .NET types.
        /// </summary>
        internal static LicenseFeatureModel Convert(this FeatureMsg apiObject)
        {
            // A negative Concurrency or TrialDuration becomes null (Concurrency -1 gives null, 0
            // stays 0), TrialDuration 3600 becomes one hour, and negative login counts clamp to 0.
            // A missing timestamp gives a null ExpirationDate; otherwise it is read as UTC and
            // shown in local time. Accessibility is cast by number, so both enums must keep the
            // same values. LicenseType is parsed by name, and Enum.Parse throws if the string
            // matches no LicenseModelType member.
            return new LicenseFeatureModel()
            {
                Id = apiObject.Id,
                Name = apiObject.Name,
                Concurrency = apiObject.Concurrency >= 0 ? apiObject.Concurrency : null,
                ExpirationDate = apiObject.ExpirationDate?.ToDateTime().ToLocalTime(),
                Accessibility = (LicenseFeatureAccessibility)(int)apiObject.Accessibility,
                LicenseType = System.Enum.Parse<LicenseModelType>(apiObject.LicenseType),
                Detachable = apiObject.Detachable,
                DetachEnabled = apiObject.DetachEnabled,
                Usable = apiObject.Usable,
                TrialDuration = apiObject.TrialDuration >= 0 ? TimeSpan.FromSeconds(apiObject.TrialDuration) : null,
                LoginLimit = apiObject.LoginLimit < 0 ? 0 : apiObject.LoginLimit,
                LoginCount = apiObject.LoginCount < 0 ? 0 : apiObject.LoginCount
            };
        }

        /// <summary>
        /// Converts protobuf based <see cref="SimpleLicenseProductMsg"/> to <see cref="SimpleLicenseProduct"/>
        /// </summary>
        /// <param name="simpleLicenseProduct"></param>
        /// <returns></returns>
        internal static SimpleLicenseProduct Convert(this SimpleLicenseProductMsg simpleLicenseProduct)
            => new SimpleLicenseProduct(simpleLicenseProduct.LicenseId, simpleLicenseProduct.LicenseProductId);

        /// <summary>
        /// Converts <see cref="SimpleLicenseProduct"/> to  protobuf based <see cref="SimpleLicenseProductMsg"/>
        /// </summary>
        /// <param name="simpleLicenseProduct"></param>
        /// <returns></returns>
        internal static SimpleLicenseProductMsg Convert(this SimpleLicenseProduct simpleLicenseProduct)
            => new()
            {
                LicenseId = simpleLicenseProduct.LicenseId,
                LicenseProductId = simpleLicenseProduct.LicenseProductId,
            };

        /// <summary>
        /// Converts <see cref="SimpleLicenseProductViewModel"/> to protobuf based <see cref="SimpleLicenseProductMsg"/>
        /// </summary>
        /// <param name="simpleLicenseProduct"></param>
        /// <returns></returns>
        internal static SimpleLicenseProductMsg Convert(this SimpleLicenseProductViewModel simpleLicenseProduct)
            => new()
            {
                LicenseId = simpleLicenseProduct.LicenseId,
                LicenseProductId = simpleLicenseProduct.LicenseProductId,
            };
    }
}
