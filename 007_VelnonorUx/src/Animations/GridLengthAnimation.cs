/*
 * Interpolates a GridLength linearly between a start and an end value as a WPF animation clock
 * advances, so grid rows or columns can be resized smoothly. From and To are nullable dependency
 * properties, and the animation system supplies the origin and destination values used when either
 * is unset.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Velnonor.Ux.Animations
{
    /// <summary>
    /// Animates a GridLength (e.g. a column Width) from From to To over Duration. Without From,
    /// the animation starts from the property's current value.
    /// </summary>
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register(nameof(From), typeof(GridLength?), typeof(GridLengthAnimation));

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register(nameof(To), typeof(GridLength?), typeof(GridLengthAnimation));

        public GridLength? From
        {
            get { return (GridLength?)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength? To
        {
            get { return (GridLength?)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            var from = From ?? (GridLength)defaultOriginValue;
            var to = To ?? (GridLength)defaultDestinationValue;
            // CurrentProgress is null when the clock has not started, and 0 then yields the start
            // value.
            var progress = animationClock.CurrentProgress ?? 0.0;

            // The result takes To's unit type and ignores From's. For example, From 100 and To 300
            // at progress 0.25 give 100 + 200 × 0.25 = 150.
            return new GridLength(from.Value + (to.Value - from.Value) * progress, to.GridUnitType);
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable needs this factory to clone or freeze the animation, and a clone starts as
            // an empty instance of the same type.
            return new GridLengthAnimation();
        }
    }
}
