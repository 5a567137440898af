/*
 * Shows desktop toast notifications that carry a notification id and reacts to a click on a toast
 * by bringing up the main window and opening that notification through the mediator. The click
 * handler is attached to the static activation event in the constructor. Dispose uninstalls the
 * toast support of the compat library.
 */
using System;
using Velnonor.Licensing.Core.Mediator;
using Velnonor.Licensing.Core.Mediator.Requests;
using Velnonor.Licensing.Core.Notifications;
using Velnonor.Licensing.Logging;
using Velnonor.Licensing.UI.Helpers;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Velnonor.Licensing.BackgroundApp.Helpers
{
    public class ToastNotificationHelper : IDisposable
    {
        readonly IMediator _mediator;
        readonly IMainThreadDispatcher _dispatcher;

        public ToastNotificationHelper(IMediator mediator, IMainThreadDispatcher dispatcher)
        {
            _mediator = mediator;
            _dispatcher = dispatcher;
            // The event is static, so it is raised for any toast from this app, including toasts
            // shown before this instance existed.
            ToastNotificationManagerCompat.OnActivated += Toast_Activated;
        }
 
        /// <summary>
        /// Failures while building or showing the toast are logged and swallowed, so callers never
        /// see an exception from here.
        /// </summary>
        internal void ShowToastForNotification(string id, string text)
        {
            try
            {
                new ToastContentBuilder()
                    .AddText(Velnonor.Licensing.I18n.Properties.Resources.General_LicenseManager)
                    .AddText(text)
                    .SetToastDuration(ToastDuration.Long)
                    .SetToastScenario(ToastScenario.Default)
                    .AddArgument("notificationId", id)
                    .Show();
            }
            catch (Exception ex)
            {
                Log.For(typeof(ToastNotificationHelper)).Here(ex).Error(ex, "Error showing toast notification");
            }
        }

        private void Toast_Activated(ToastNotificationActivatedEventArgsCompat e)
        {
            // The main window request is sent straight away on the activation thread. Only the
            // argument parsing and the notification request are marshalled to the main thread.
            _mediator.Send(new ShowMainWindowRequest());

            _dispatcher.RunAsync(() =>
            {
                ToastArguments args = ToastArguments.Parse(e.Argument);

                // The id travels as a string argument; if it is not an integer, only the main
                // window is shown.
                if (int.TryParse(args["notificationId"], out var id))
                {
                    _mediator.Send(new OpenNotificationRequest() { NotificationId = id });
                }
            });
        }

        public void Dispose()
        {
            ToastNotificationManagerCompat.Uninstall();
        }
    }
}
