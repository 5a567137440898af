/*
 * Drives the tray icon from TrayAnimationRequest values combined with the SystemTray state.
 * Requests that cannot play, or that arrive while the tray is unavailable, are dropped. Otherwise,
 * the request's frames are turned into a timed icon sequence and joined with its tooltip stream.
 * Each resulting icon and tooltip pair is written to the taskbar icon on the UI dispatcher.
 */
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Tray.Streams;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Tray.Nanos
{
    internal class TrayIconAnimator : QueryNano<TrayAnimationRequest>
    {
        public TrayIconAnimator()
        {
        }

        /// <summary>
        /// CombineLatest with the Tooltip stream means no frame reaches the tray until the tooltip
        /// has produced a value, and each tooltip change re-applies the latest frame.
        /// </summary>
        public override IObservable<Unit> Connect()
            => QueryAndCombineQuery<SystemTray>()
                .Select(observer => (animationRequest: observer.Item1, systemTray: observer.Item2))
                .Where(observer => observer.animationRequest.CanPlay && observer.systemTray.Available)
                .SwitchSelect(observer => AnimateIcon(observer.animationRequest).CombineLatest(observer.animationRequest.Tooltip, (frame, tooltip) => (icon: frame, tooltip, observer.systemTray)))
                .ObserveOnUIDispatcher()
                .Do(observer =>
                {
                    observer.systemTray.Icon.TaskBarIcon.Icon = observer.icon;
                    observer.systemTray.Icon.TaskBarIcon.ToolTipText = observer.tooltip;
                })
                .Select(_ => Unit.Default);

        /// <summary>
        /// Appends the frames in reverse so the loop runs forward then back: [a, b, c] becomes [a,
        /// b, c, c, b, a].
        /// </summary>
        private static Icon[] GetPingPongFrames(ICollection<Icon> frames)
            => frames.Concat(frames.Reverse()).ToArray();

        /// <summary>
        /// Splits the duration across the ping-pong sequence: 800 ms with 4 frames gives 8 entries,
        /// so one frame every 100 ms.
        /// </summary>
        private static TimeSpan GenerateRefreshRate(TrayAnimationRequest animationRequest)
            => TimeSpan.FromMilliseconds(animationRequest.Duration.TotalMilliseconds / GetPingPongFrames(animationRequest.Frames).Length);

        private static IObservable<Icon> AnimateIcon(TrayAnimationRequest animationRequest)
        {
            switch (animationRequest.Type)
            {
                case TrayIconAnimation.Set:
                    // Single throws unless the request holds exactly one frame.
                    return Observable.Return(animationRequest.Frames.Single());

                case TrayIconAnimation.Linear:
                    // The timer ticks at once and then at each refresh interval. Each tick picks a
                    // frame by the tick count modulo one less than the sequence length: with 3
                    // frames (6 entries), ticks 0 to 4 show a, b, c, c, b, and tick 5 wraps back
                    // to a.
                    return Observable
                        .Timer(TimeSpan.Zero, GenerateRefreshRate(animationRequest))
                        .Select(tick => (tick, frames: GetPingPongFrames(animationRequest.Frames)))
                        .Select(lerp => lerp.frames[(int)lerp.tick % (lerp.frames.Length - 1)]);

                case TrayIconAnimation.Empty:
                default:
                    // An empty sequence completes with no frames, so the icon and tooltip are left
                    // unchanged.
                    return Observable.Empty<Icon>();
            }
        }
    }
}
