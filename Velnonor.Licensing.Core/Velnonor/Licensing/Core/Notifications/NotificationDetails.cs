/*
 * Detail payloads behind the marker interface. Expiry, added and removed notifications carry a
 * licence model. Update notifications carry lists of added, updated and removed products. Error
 * and update-denied notifications carry no data.
 */
namespace Velnonor.Licensing.Core.Notifications
{
    /// <summary>
    /// Extra data a notification carries for its detail view.
    /// </summary>
    public interface INotificationDetails
    {
    }

    public class NotificationDetailsExpiration : INotificationDetails
    {
        public NotificationLicenseModel Model { get; set; }
    }

    public class NotificationDetailsLicenseAdded : INotificationDetails
    {
        public NotificationLicenseModel Model { get; set; }
    }

    public class NotificationDetailsLicenseRemove : INotificationDetails
    {
        public NotificationLicenseModel Model { get; set; }
    }

    public class NotificationDetailsLicenseUpdate : INotificationDetails
    {
        public NotificationLicenseUpdateModel Model { get; set; }
    }

    public class NotificationDetailsError : INotificationDetails
    {
    }

    public class NotificationDetailsUpdateDenied : INotificationDetails
    {
    }
}
