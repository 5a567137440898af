/*
 * Routes information, success, warning and error messages either to an in-app prompt or to an
 * operating-system notification. With switchWithPrompt set, a window that is not minimized gets a
 * prompt through the prompts manager; otherwise the message becomes a notification. Without
 * switchWithPrompt it is always a notification. Warn and Error switch by default, while Inform and
 * Success notify by default. Notifications are a tray balloon on XP and a toast elsewhere, and
 * clicking a toast shows the main window when no window is open.
 */
using System;
using System.Windows;
using Velnonor.Logging;
using InTouch.App.Prompts;
using InTouch.App.Properties;
using InTouch.App.ViewModels;
using InTouch.Conventions;
using InTouch.OperatingSystem.Services;
using Microsoft.Toolkit.Uwp.Notifications;


namespace InTouch.App.Services.Shell.Notifications
{
    internal class NotificationService : INotificationService, IShellService
    {
        private readonly IPromptsManager _prompts;

        public NotificationService(IPromptsManager prompts)
        {
            _prompts = prompts;

            // Toast clicks arrive through this static event and are handled by Toast_Activated.
            ToastNotificationManagerCompat.OnActivated += Toast_Activated;
        }

        protected void OnToastDismissed() => RaiseToastDismissed();

        public event EventHandler? ToastDismissed;
        public string TitleUndefined => "Title undefined";

        public void Inform(string message, string? title = null, bool switchWithPrompt = false, Action? onClick = null) => PromptUser(PromptType.Information, message, title, switchWithPrompt, onClick);

        public void Success(string message, string? title = null, bool switchWithPrompt = false, Action? onClick = null) => PromptUser(PromptType.Success, message, title, switchWithPrompt, onClick);

        public void Warn(string message, string? title = null, bool switchWithPrompt = true, Action? onClick = null) => PromptUser(PromptType.Warning, message, title, switchWithPrompt, onClick);

        public void Error(string message, string? title = null, bool switchWithPrompt = true, Action? onClick = null) => PromptUser(PromptType.Error, message, title, switchWithPrompt, onClick);

        /// <summary>
        /// A missing main window counts as open, so before any window exists a prompt is attempted
        /// rather than a notification. Only the Minimized state counts as closed.
        /// </summary>
        private static bool IsWindowOpened
        {
            get
            {
                var window = Application.Current.MainWindow;
                if (window == null) return true;
                return window.WindowState != WindowState.Minimized;
            }
        }

        private void PromptUser(PromptType type, string message, string? title, bool switchWithPrompt, Action? onClick)
        {
            // The switchWithPrompt flag alone decides whether the window state is checked at all.
            if (switchWithPrompt)
            {
                SwitchWithPrompt(type, message, title, onClick);
                return;
            }

            JustNotify(type, message, title, onClick);
        }

        private void SwitchWithPrompt(PromptType type, string message, string? title, Action? onClick)
        {
            if (IsWindowOpened)
            {
                JustPrompt(type, message, title);
                return;
            }

            JustNotify(type, message, title, onClick);
        }

        private void JustNotify(PromptType type, string message, string? title, Action? onClick)
        {
            // A null title falls back to one derived from the type. For Success that is the
            // literal "Title undefined".
            ShowNotification(InTouchService.ShortName, title ?? TitleFrom(type), message);
        }

        private void ShowNotification(string shortName, string title, string message)
        {
            var app = (App)Application.Current;

            // On XP the message is shown as a 3000 ms balloon with the info icon, whatever the
            // prompt type.
            if (app.WinVersion == InTouch.OperatingSystem.Services.OSscanner.WinVersion.Xp)
            {
                app.NotifyIcon.ShowBalloonTip(3000, title, message, System.Windows.Forms.ToolTipIcon.Info);
                return;
            }

            // Any failure in building or showing the toast is logged and swallowed, so the caller
            // carries on as if the notification had been shown.
            try
            {
                new ToastContentBuilder()
                    .AddText(title)
                    .AddText(message)
                    .SetToastDuration(ToastDuration.Long)
                    .SetToastScenario(ToastScenario.Default)
                    .Show();
            }
            catch (Exception error)
            {
                Log.For(this).Error(error, "Error showing toast notification");
            }
        }

        private void Toast_Activated(ToastNotificationActivatedEventArgsCompat e)
        {
            // Dispatcher.Invoke runs the check on the UI thread, where the window collection and
            // ShowMainWindow can be used. If any window is already open, nothing happens.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.Windows.Count == 0)
                    ((App)Application.Current).ShowMainWindow();
            });
        }

        private void JustPrompt(PromptType type, string message, string? title)
        {
            // Cancel is the answer used when the window is not open.
            var prompt = new Prompt(title ?? TitleFrom(type), message, type, PromptOptionSet.Ok, PromptOption.Cancel);
            // The prompts manager decides whether the window is open at that moment, so this can
            // return without asking.
            _prompts.PromptWhenWindowOpened(prompt);
        }

        private static EventHandler<string> AcknowledgeHandler => (sender, e) => { };

        private static Func<Action, EventHandler<string>> ActionHandler => action => (sender, e) => action();

        /// <summary>
        /// Returns a no-op handler for a null action; otherwise it returns a handler that runs the
        /// action and ignores the sender and the string.
        /// </summary>
        private static EventHandler<string> HandlerFor(Action? action)
        {
            if (action == null)
                return AcknowledgeHandler;

            return ActionHandler(action);
        }

        /// <summary>
        /// Success and Question share the "Title undefined" text. Any value outside the listed
        /// cases throws.
        /// </summary>
        private string TitleFrom(PromptType option)
        {
            switch (option)
            {
                case PromptType.Information:
                    return Resources.Prompt_Information_Title;
                case PromptType.Error:
                    return Resources.Prompt_Error_Title;
                case PromptType.Warning:
                    return Resources.Prompt_Warning_Title;
                case PromptType.Success:
                case PromptType.Question:
                    return TitleUndefined;
                default:
                    throw new ArgumentOutOfRangeException(nameof(option), option, null);
            }
        }

        /// <summary>
        /// The null-conditional call makes raising safe with no subscribers. OnToastDismissed
        /// raises the event through this virtual method.
        /// </summary>
        protected virtual void RaiseToastDismissed()
        {
            ToastDismissed?.Invoke(this, EventArgs.Empty);
        }
    }
}
