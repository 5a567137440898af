/*
 * Stores notifications through RepositoryBase.ExecuteOperation, which runs each action on the
 * repository's single context under a lock and logs failures instead of throwing them. Every
 * creation helper goes through Create. Create validates the text, saves the row and then raises
 * the shared NotificationCreated event. Expiration notices are deduplicated with ShownExpiration
 * rows keyed by type, license id, product id and expiration date. Reads start with empty defaults,
 * so a failed read returns an empty result rather than null.
 */
using Velnonor.Licensing.Core.Notifications;

using Microsoft.EntityFrameworkCore;

namespace Velnonor.Licensing.Persistence.Repositories;

internal class NotificationRepository : RepositoryBase, INotificationRepository
{
    /// <summary>
    /// The age limit, in whole calendar days, that PruneNotifications applies.
    /// </summary>
    const double _pruningDays = 90;

    public NotificationRepository(IDbContextFactory<LicensingContext> contextFactory)
        : base(contextFactory)
    {
    }

    public IEnumerable<Notification> GetAll()
    {
        // Starts as an empty array, so a failed operation returns an empty sequence and never
        // null.
        var notifications = Array.Empty<Notification>() as IEnumerable<Notification>;
        ExecuteOperation(
            (context) =>
            {
                notifications = context.Notifications.ToList();
            });

        return notifications;
    }

    public Notification Create(NotificationType type, IEnumerable<string> textData, DateTime date, INotificationDetails details)
    {
        // Each text entry must be non-empty, but an empty sequence passes, as CreateDriverStatus
        // relies on. For example, an empty productName throws here before anything is saved.
        if (textData.Any((x) => string.IsNullOrEmpty(x)))
        {
            throw new ArgumentException("A notification text parameter is null or empty.");
        }

        var notification = new Notification()
        {
            NotificationType = type,
            TextData = textData,
            Date = date,
            Details = details
        };

        ExecuteOperation(
            (context) =>
            {
                context.Notifications.Add(notification);
                context.SaveChanges();
            });

        // Raised once per Create call after the save attempt, with this repository as sender.
        INotificationRepository.OnNotificationCreated(this, notification);

        return notification;
    }

    public Notification CreateGenericError(DateTime date, string error, INotificationDetails details)
    {
        return Create(NotificationType.GenericError, [error], date, details);
    }

    public Notification CreateProduct(NotificationType type, string productName, DateTime date, INotificationDetails details)
    {
        return Create(type, [productName], date, details: null);
    }

    public Notification CreateProductExpiration(NotificationType type, string productName, DateTime expirationDate, int productId, string licenseId, INotificationDetails details)
    {
        // Any other type is rejected before the shown-expiration table is queried.
        if (type != NotificationType.ProductIsAboutToExpire && type != NotificationType.ProductExpired)
        {
            throw new ArgumentException("Only ProductIsAboutToExpire and ProductExpired are supported", nameof(type));
        }

        Notification notification = null;

        // Lookup, create, then mark. A repeat call with the same type, license, product and
        // expiration date returns null and creates nothing. ProductExpired after
        // ProductIsAboutToExpire for the same product still creates one, because the type is part
        // of the key.
        if (!AlreadyShownExpirationNotification(type, licenseId, productId, expirationDate))
        {
            notification = Create(type,
                [
                    productName,
                    expirationDate.ToString("u"),
                ],
                DateTime.Now,
                details);

            SetAlreadyShownExpirationNotification(type, licenseId, productId, expirationDate);
        }

        return notification;
    }

    public Notification CreateLicense(NotificationType type, string licenseId, DateTime date, INotificationDetails details)
    {
        return Create(type, [licenseId], date, details);
    }

    public Notification CreateLicenseTransferFailure(string licenseId, DateTime date, INotificationDetails details)
    {
        return Create(NotificationType.LicenseTransferFailure, [licenseId], date, details: null);
    }

    public Notification CreateLicenseNotSupportedError(string licenseId, DateTime date, INotificationDetails details)
    {
        return Create(NotificationType.LicenseNotSupported, [licenseId], date, details: null);
    }

    public Notification CreateLicenseUpdateError(string licenseId, DateTime date, INotificationDetails details)
    {
        return Create(NotificationType.SingleLicenseUpdateError, [licenseId], date, details: null);
    }

    public Notification CreateLicenseRemoteNotUpdatableError(string licenseId, DateTime date, INotificationDetails details)
    {
        return Create(NotificationType.LicenseRemoteNotUpdatable, [licenseId], date, details: null);
    }

    public Notification CreateDriverStatus(bool alive, DateTime date, INotificationDetails details)
    {
        // Passes an empty text list, so the type alone identifies the connected or disconnected
        // state.
        return Create(alive ? NotificationType.DriverConnected : NotificationType.DriverDisconnected, [], date, details: null);
    }

    public void Remove(int notificationId)
    {
        ExecuteOperation(
            (context) =>
            {
                // A missing id leaves the table unchanged and saves nothing.
                var itemToDelete = context.Notifications.FirstOrDefault(x => x.Id == notificationId);
                if (itemToDelete != null)
                {
                    context.Notifications.Remove(itemToDelete);
                    context.SaveChanges();
                }
            });
    }

    public void MarkAsRead(int notificationId, bool isRead = true)
    {
        ExecuteOperation(
            (context) =>
            {
                // An unknown id does nothing, and no error is reported.
                var itemToMark = context.Notifications.FirstOrDefault(x => x.Id == notificationId);
                if (itemToMark != null)
                {
                    itemToMark.Read = isRead;
                    context.SaveChanges();
                }
            });
    }

    public IEnumerable<int> PruneNotifications()
    {
        var result = new List<int>();
        ExecuteOperation((context) =>
        {
            // Loads every notification and filters in memory. Both dates are cut to midnight, so a
            // notification from 90 days ago at any hour gives TotalDays 90 and is pruned, while 89
            // days is kept.
            var toBeDeletedNotifications = context.Notifications.ToList().Where(x => (DateTime.Today - x.Date.Date).TotalDays >= _pruningDays);
            // The ids are copied into a list before RemoveRange so that the caller gets them back.
            result = toBeDeletedNotifications.Select(x => x.Id).ToList();
            context.RemoveRange(toBeDeletedNotifications);
            context.SaveChanges();
        });

        return result;
    }

    public void Clear()
    {
        ExecuteOperation(
            (context) =>
            {
                // Loads and deletes every notification in one SaveChanges.
                context.RemoveRange(context.Notifications);
                context.SaveChanges();
            });
    }

    /// <summary>
    /// Records that a given expiration notice was shown, so AlreadyShownExpirationNotification can
    /// reject repeats.
    /// </summary>
    private void SetAlreadyShownExpirationNotification(NotificationType notificationType, string licenseId, int productId, DateTime expirationDate)
    {
        var shownExpiration = new ShownExpiration()
        {
            NotificationType = notificationType,
            LicenseId = licenseId,
            ProductId = productId,
            ExpirationDate = expirationDate
        };

        ExecuteOperation(
            (context) =>
            {
                context.ShownExpirations.Add(shownExpiration);
                context.SaveChanges();
            });
    }

    private bool AlreadyShownExpirationNotification(NotificationType notificationType, string licenseId, int productId, DateTime expirationDate)
    {
        bool isShown = false;
        ExecuteOperation(
            (context) =>
            {
                // Matches the exact ExpirationDate value, including its time part.
                isShown = context.ShownExpirations.Any(
                    x => x.NotificationType == notificationType && x.LicenseId == licenseId && x.ProductId == productId && x.ExpirationDate == expirationDate);
            });

        return isShown;
    }
}
