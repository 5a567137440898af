/*
 * Persisted stream holding the tray icon and its context menu. It starts empty, and Available is
 * true only once both have been set.
 */
namespace InTouch.App.Flow.Tray.Streams
{
    using System.Windows.Controls;
    using VELNONOR.Shell.SystemTray;
    using global::Flow.Reactive.Streams.Persisted;

    internal class SystemTrayStream : PersistedStream<SystemTray>
    {
        public override SystemTray InitialState => new SystemTray();
    }

    internal class SystemTray : PersistedStreamData
    {
        public ISystemTrayIcon Icon { get; set; }

        public ContextMenu ContextMenu { get; set; }

        public bool Available => Icon != null && ContextMenu != null;
    }
}
