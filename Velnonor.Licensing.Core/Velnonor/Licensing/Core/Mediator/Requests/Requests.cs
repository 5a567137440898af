using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.Core.Notifications;
using Velnonor.Licensing.Service.Library.AppToServer;
using Velnonor.Licensing.Service.Library.Common;

namespace Velnonor.Licensing.Core.Mediator.Requests
{
    public class ShowMainWindowRequest
    {
    }

    public class AddNotificationRequest
    {
        public Notification Notification { get; set; }
    }

    public class RemoveUiNotificationsRequest
    {
        public IEnumerable<int> Ids { get; set; } = [];
    }

    public class OpenNotificationRequest
    {
        public int NotificationId { get; set; }
    }

    /// <summary>
    /// Licences to add or update in the cache, or to remove when <see cref="Remove"/> is set.
    /// </summary>
    public class UpdateLicensesListModelRequest
    {
        public List<LicenseModel> Licenses { get; set; } = [];

        public bool Remove { get; set; }
    }

    /// <summary>
    /// Asks the service to update one licence container.
    /// </summary>
    public class UpdateRequest
    {
        public string LicenseId { get; set; }
    }

    public class LicenseStatusRequest
    {
        public string LicenseId { get; set; }

        public LicenseUpdateStatus Status { get; set; }
    }

    public class LicenseUpdateFinishedRequest
    {
        public string LicenseId { get; set; }

        public LicenseUpdateResultStatus UpdateResult { get; set; }
    }
}
