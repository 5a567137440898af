/*
 * Exposes shell services from an injected array through typed properties. Each property searches
 * the array on every access for the one element that implements the requested interface.
 */
using System;
using System.Linq;
using InTouch.App.Services.Shell.JumpLists;
using InTouch.App.Services.Shell.Notifications;
using InTouch.App.Services.Shell.Settings;

namespace InTouch.App.Services.Shell
{
    internal class Shell : IShellComponents
    {
        private readonly IShellService[] _services;

        public INotificationService NotificationService => GetService<INotificationService>();
        public IUserSettings Settings => GetService<IUserSettings>();
        public IJumpListController JumpListController => GetService<IJumpListController>();

        public Shell(IShellService[] services)
        {
            _services = services;
        }

        private T GetService<T>() where T : IShellService
        {
            // Single throws when no element or more than one element implements T, so each
            // interface needs exactly one implementation in the array.
            return (T)_services.Single(service => service is T);
        }
    }
}
