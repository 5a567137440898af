/*
 * Persisted stream of the current tray animation, holding its frames, tooltip stream, animation
 * type and duration, which the status synchronizer writes.
 */
namespace InTouch.App.Flow.Tray.Streams
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using global::Flow.Reactive.Streams.Persisted;
    using Nanos;

    internal sealed class TrayAnimationRequestsStream : PersistedStream<TrayAnimationRequest>
    {
        public override bool Public => true;

        public override TrayAnimationRequest InitialState => new TrayAnimationRequest();
    }

    internal sealed class TrayAnimationRequest : PersistedStreamData
    {
        public bool CanPlay => Frames.Any();

        public IObservable<string> Tooltip { get; set; }

        public TrayIconAnimation Type { get; set; }

        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Frames starts as an empty array, so CanPlay is false on the initial state. Frames must
        /// not be set to null, since Any would then throw.
        /// </summary>
        public ICollection<Icon> Frames { get; set; } = new Icon[0];
    }
}
