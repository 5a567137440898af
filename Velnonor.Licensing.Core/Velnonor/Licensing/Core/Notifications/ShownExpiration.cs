namespace Velnonor.Licensing.Core.Notifications
{
    /// <summary>
    /// Records that an expiry notification was made for one licence product and expiry date.
    /// </summary>
    public class ShownExpiration
    {
        public int Id { get; set; }

        public NotificationType NotificationType { get; set; }

        public string LicenseId { get; set; }

        public int ProductId { get; set; }

        public DateTime ExpirationDate { get; set; }
    }
}
