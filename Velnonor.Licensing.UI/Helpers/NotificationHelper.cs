/*
 * Answers two questions the UI asks about a notification type: whether it counts as an error or
 * warning, and which sentence to show for it. Both methods hold no state and read only their
 * arguments. GetText fills a fixed template from positional text data. For types that have no
 * template, it falls back to the date followed by the joined data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velnonor.Licensing.Core.Notifications;

namespace Velnonor.Licensing.UI.Helpers
{
    public static class NotificationHelper
    {
        /// <summary>
        /// Errors and warnings are the notifications that are also shown as an alert while the
        /// window is hidden.
        /// </summary>
        public static bool IsErrorOrWarning(NotificationType type)
        {
            // Types missing from this list, such as LicenseAdded, LicenseChanged, LicenseUpToDate
            // and DriverConnected, reach default and return false.
            switch (type)
            {
                case NotificationType.GenericError:
                case NotificationType.ProductIsAboutToExpire:
                case NotificationType.ProductExpired:
                case NotificationType.LicenseRemoved:
                case NotificationType.LicenseTransferFailure:
                case NotificationType.LicenseNotSupported:
                case NotificationType.SingleLicenseUpdateError:
                case NotificationType.LicenseRemoteNotUpdatable:
                case NotificationType.DriverDisconnected:
                case NotificationType.LicenseExpiryMultiple:
                case NotificationType.LicenseExpiryFirst:
                case NotificationType.LicenseExpiryLast:
                case NotificationType.LicenseExpiryExpired:
                case NotificationType.FeatureExpiryMultiple:
                case NotificationType.FeatureExpiryFirst:
                case NotificationType.FeatureExpiryLast:
                case NotificationType.FloatingLicenseServerConflictOccured:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Text of a notification from its type and text data (product name or licence id first,
        /// then the expiry date for expirations).
        /// </summary>
        public static string GetText(NotificationType type, IEnumerable<string> textData, DateTime date)
        {
            // A null textData is treated as empty, so every template still renders; the array also
            // lets Item index the data more than once.
            var data = textData?.ToArray() ?? [];
            // A missing position becomes an empty string instead of throwing. For example,
            // ProductExpired with only "Tracker" gives "Tracker expired on ." with the date left
            // blank.
            string Item(int i) => i < data.Length ? data[i] : string.Empty;

            // Only the listed types have templates, and the date argument is used only by the
            // fallback arm. For example, FeatureExpiryFirst with data "A" and "B" gives the date
            // in the current culture's short date and time pattern, then "A, B".
            return type switch
            {
                NotificationType.ProductIsAboutToExpire => $"{Item(0)} expires on {Item(1)}.",
                NotificationType.ProductExpired => $"{Item(0)} expired on {Item(1)}.",
                NotificationType.LicenseAdded => $"Licence {Item(0)} was added.",
                NotificationType.LicenseRemoved => $"Licence {Item(0)} was removed.",
                NotificationType.LicenseChanged => $"Licence {Item(0)} was changed.",
                NotificationType.LicenseUpToDate => $"Licence {Item(0)} is up to date.",
                NotificationType.LicenseTransferFailure => $"Licence {Item(0)} could not be transferred.",
                NotificationType.LicenseNotSupported => $"Updating licence {Item(0)} is not supported.",
                NotificationType.SingleLicenseUpdateError => $"Licence {Item(0)} could not be updated.",
                NotificationType.LicenseRemoteNotUpdatable => $"Licence {Item(0)} is on another computer and cannot be updated here.",
                NotificationType.DriverConnected => "The licensing service is available.",
                NotificationType.DriverDisconnected => "The licensing service is not available.",
                _ => $"{date:g}: {string.Join(", ", data)}",
            };
        }
    }
}
