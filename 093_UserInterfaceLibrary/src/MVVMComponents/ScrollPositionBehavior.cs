/*
 * Lets a bound view-model value drive the vertical scroll offset of the element this behaviour is
 * attached to. It works in one direction only, so scrolling done by the user is not written back
 * to Position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace UserInterfaceLibrary.MVVMComponents
{
    public class ScrollPositionBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(double), typeof(ScrollPositionBehavior),
                new PropertyMetadata(0.0, onPositionChanged));

        public double Position
        {
            get { return (double)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }

        /// <summary>
        /// This runs only when the value actually changes, so setting the same offset again does
        /// not scroll back after the user has moved.
        /// </summary>
        private static void onPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as ScrollPositionBehavior;
            var position = (double)e.NewValue;
            // The attached element must be a ScrollViewer, or this cast throws.
            var scrollViewer = (ScrollViewer)behavior.AssociatedObject;

            scrollViewer.ScrollToVerticalOffset(position);
        }
    }
}
