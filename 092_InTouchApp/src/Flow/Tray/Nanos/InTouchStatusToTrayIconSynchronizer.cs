/*
 * Keeps the tray animation request in step with the InTouch status and the OS theme. Connect first
 * builds the status-to-icon table over the translations stream. It then watches status and theme
 * together, skips repeated pairs and any Unknown value, and looks up the map for the status. Last,
 * it writes that map's frames, tooltip, animation type and duration into the request.
 */
namespace InTouch.App.Flow.Tray.Nanos
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using InTouch.OperatingSystem.Services.OSscanner;
    using InTouch.OperatingSystem.Streams;
    using Translation.Streams;
    using global::Flow.Reactive.Services;
    using Status.Streams;
    using Streams;

    /// <summary>
    /// Maps state of "In Touch" to tray icon.
    /// </summary>
    internal class InTouchStatusToTrayIconSynchronizer : QueryNano<InTouchState>
    {
        public override IObservable<Unit> Connect()
        {
            var translations = QueryAndCombineQuery<Translations>()
                .Select(payload => payload.Item2);
            // ToIconMap reads this table, so it has to be assigned before the pipeline below
            // starts emitting.
            StateIconMaps = new DefaultMappings(translations);

            // Unknown statuses are filtered out before ToIconMap, so the lookup only sees statuses
            // that can have a table entry.
            return QueryAndCombineQuery<OSInfo>()
                .Select(combine => (combine.Item1.Status, combine.Item2.Theme))
                .DistinctUntilChanged()
                .Where((observer) => observer.Theme != ThemeMode.Unknown 
                                     && observer.Status != InTouchStatus.Unknown)
                .Select(ToIconMap)
                .Update(this, ((StateIconMap, ThemeMode) update, TrayAnimationRequest request) =>
                {
                    var (iconMap, themeMode) = update;
                    // Only Light selects the light icon set, and any other known theme gets the
                    // dark set. Calling the frame function loads the icon files from disk at this
                    // point, once for each distinct status and theme pair.
                    request.Frames = themeMode == ThemeMode.Light
                        ? iconMap.LightFrames()
                        : iconMap.DarkFrames();
                    request.Tooltip = iconMap.Tooltip;
                    request.Type = iconMap.Type;
                    request.Duration = iconMap.Duration;
                });
        }

        private DefaultMappings StateIconMaps { get; set; }

        private (StateIconMap, ThemeMode) ToIconMap((InTouchStatus, ThemeMode) observer)
        {
            return (StateIconMaps[observer.Item1], observer.Item2);
        }
    }
}
