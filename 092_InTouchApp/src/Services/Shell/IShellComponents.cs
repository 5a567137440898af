/*
 * Bundles the notification service, user settings and jump list controller, so one dependency
 * gives a consumer all three shell services.
 */
using InTouch.App.Services.Shell.JumpLists;
using InTouch.App.Services.Shell.Notifications;
using InTouch.App.Services.Shell.Settings;

namespace InTouch.App.Services.Shell;

public interface IShellComponents
{
    INotificationService NotificationService { get; }

    IUserSettings Settings { get; }

    IJumpListController JumpListController { get; }
}
