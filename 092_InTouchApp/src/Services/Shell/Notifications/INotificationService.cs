using System;

namespace InTouch.App.Services.Shell.Notifications;

/// <summary>
/// Acts as a service to publish typified messages.
/// </summary>
public interface INotificationService : IShellService
{
    /// <summary>
    /// Error is the only method whose switchWithPrompt defaults to true; Inform, Success and Warn
    /// default to false. Title and onClick are optional and default to null.
    /// </summary>
    event EventHandler ToastDismissed;

    /// <summary>
    /// Informative message displayed in the bottom-right corner.
    /// </summary>
    /// <param name="message">Message to be displayed.</param>
    void Inform(string message, string title = null, bool switchWithPrompt = false, Action onClick = null);

    /// <summary>
    /// Positive message displayed in the bottom-right corner.
    /// </summary>
    /// <param name="message">Message to be displayed.</param>
    void Success(string message, string title = null, bool switchWithPrompt = false, Action onClick = null);

    /// <summary>
    /// Warning message displayed in the bottom-right corner.
    /// </summary>
    /// <param name="message">Message to be displayed.</param>
    void Warn(string message, string title = null, bool switchWithPrompt = false, Action onClick = null);

    /// <summary>
    /// Error message displayed in the bottom-right corner.
    /// Use to notify operation failures.
    /// </summary>
    /// <param name="message">Message to be displayed.</param>
    void Error(string message, string title = null, bool switchWithPrompt = true, Action onClick = null);
}
