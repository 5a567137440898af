/*
 * Internal callback signature carrying TimeElapsedEventHandlerArgs for elapsed-time notifications.
 */
namespace InTouch.Bootstrap.Services.Tasks.Progress;

internal delegate void TimeElapsedEventHandler(object sender, TimeElapsedEventHandlerArgs args);
