using Velnonor.Licensing.Core.Notifications;
using Microsoft.EntityFrameworkCore;

namespace Velnonor.Licensing.Persistence.Configurations
{
    internal partial class NotificationConfig : IEntityTypeConfiguration<Notification>
    {
    }
}
