/*
 * Declares the notification store: listing, typed creation helpers, removal, read marking,
 * age-based pruning and clearing. A static event on the interface lets subscribers hear about
 * notifications created by any repository instance.
 */
using Velnonor.Licensing.Core.Notifications;

namespace Velnonor.Licensing.Persistence.Repositories;

public interface INotificationRepository
{
    /// <summary>
    /// The event is static, so one subscription receives notifications from every implementing
    /// instance.
    /// </summary>
    public static event EventHandler<Notification> NotificationCreated;

    /// <summary>
    /// NotificationRepository calls this from Create after the save attempt, with itself as the
    /// source.
    /// </summary>
    public static void OnNotificationCreated(object source, Notification notification)
    {
        NotificationCreated?.Invoke(source, notification);
    }

    IEnumerable<Notification> GetAll();

    Notification Create(NotificationType type, IEnumerable<string> textData, DateTime date, INotificationDetails details);

    Notification CreateGenericError(DateTime date, string error, INotificationDetails details);

    Notification CreateProduct(NotificationType type, string productName, DateTime date, INotificationDetails details);

    /// <summary>
    /// In NotificationRepository this accepts only the two expiration types and returns null when
    /// the same expiration was already shown.
    /// </summary>
    Notification CreateProductExpiration(NotificationType type, string productName, DateTime expirationDate, int productId, string licenseId, INotificationDetails details);

    Notification CreateLicense(NotificationType type, string licenseId, DateTime date, INotificationDetails details);

    Notification CreateLicenseTransferFailure(string licenseId, DateTime date, INotificationDetails details);

    Notification CreateLicenseRemoteNotUpdatableError(string licenseId, DateTime date, INotificationDetails details);

    Notification CreateLicenseNotSupportedError(string licenseId, DateTime date, INotificationDetails details);

    Notification CreateLicenseUpdateError(string licenseId, DateTime date, INotificationDetails details);

    Notification CreateDriverStatus(bool alive, DateTime date, INotificationDetails details);

    /// <summary>
    /// In NotificationRepository an unknown id does nothing.
    /// </summary>
    void Remove(int notificationId);

    /// <summary>
    /// This will mark a notification as Read. It is important to
    /// note that this method will not be able to mark a non-dynamic
    /// notification as Read.
    /// </summary>
    /// <param name="notificationId"></param>
    /// <param name="isRead"></param>
    void MarkAsRead(int notificationId, bool isRead = true);

    /// <summary>
    /// Returns the ids of the notifications that were deleted, so callers can drop them from their
    /// own lists.
    /// </summary>
    IEnumerable<int> PruneNotifications();

    void Clear();
}
