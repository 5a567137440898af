/*
 * Picks the tray balloon icon for a notification type: license-expiry warnings get Error, expired
 * licenses and feature-expiry warnings get Info, a floating license server conflict gets Warning,
 * and everything else gets no icon.
 */
using System.Windows.Forms;
using Velnonor.Licensing.Core.Notifications;

namespace Velnonor.Licensing.BackgroundApp.Helpers
{
    internal static class BaloonNotificationHelper
    {
        public static ToolTipIcon GetToolTipIconForNotification(NotificationType notificationType)
        {
            switch (notificationType)
            {
                case NotificationType.LicenseExpiryMultiple:
                case NotificationType.LicenseExpiryFirst:
                case NotificationType.LicenseExpiryLast:
                    return ToolTipIcon.Error;

                // An already expired license is grouped with the feature warnings and shown as
                // Info, not Error.
                case NotificationType.LicenseExpiryExpired:
                case NotificationType.FeatureExpiryMultiple:
                case NotificationType.FeatureExpiryFirst:
                case NotificationType.FeatureExpiryLast:
                    return ToolTipIcon.Info;

                case NotificationType.FloatingLicenseServerConflictOccured:
                    return ToolTipIcon.Warning;

                default:
                    return ToolTipIcon.None;
            }
        }
    }
}
