namespace Velnonor.Licensing.Core.Notifications
{
    public class Notification
    {
        public int Id { get; set; }

        public NotificationType NotificationType { get; set; }

        /// <summary>
        /// Values shown in the notification text (product name, licence id, dates...).
        /// </summary>
        public IEnumerable<string> TextData { get; set; } = [];

        public DateTime Date { get; set; }

        public INotificationDetails Details { get; set; }

        public bool Read { get; set; }
    }
}
