/*
 * A WPF control that lets the user move and resize a rectangle, the element named Windowing, on a
 * canvas inside MainContent, and exposes that rectangle as the two-way bindable SelectedArea. Data
 * flows both ways. Setting SelectedArea runs PropertyChangedCallback, which places and sizes
 * Windowing. Drag handlers move or resize Windowing directly, and OnMoveDragCompleted copies its
 * final position and size back into SelectedArea. When ScaleSelectedArea is true, resizing the
 * control rescales SelectedArea in proportion to the new size.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroDex.Presentation.Controls
{
    public partial class AreaSelectorUserControl : UserControl
    {
        /// <summary>
        /// Two-way by default, so a plain binding writes the user's selection back to its source.
        /// Every change runs PropertyChangedCallback, which keeps Windowing in step.
        /// </summary>
        public static readonly DependencyProperty SelectedAreaProperty = DependencyProperty.Register(
            nameof(SelectedArea), typeof(Rect), typeof(AreaSelectorUserControl),
            new FrameworkPropertyMetadata(new Rect(),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertyChangedCallback));

        /// <summary>
        /// When false (the default), the SizeChanged handler returns at once and the selection
        /// keeps its absolute coordinates when the control resizes.
        /// </summary>
        public static readonly DependencyProperty ScaleSelectedAreaProperty = DependencyProperty.Register(
            nameof(ScaleSelectedArea), typeof(bool), typeof(AreaSelectorUserControl),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// These lower limits are enforced only by OnResizeDragDelta. Setting SelectedArea directly
        /// or rescaling can still give a smaller rectangle.
        /// </summary>
        public static readonly DependencyProperty SelectedAreaMinWidthProperty = DependencyProperty.Register(
            nameof(SelectedAreaMinWidth), typeof(double), typeof(AreaSelectorUserControl),
            new FrameworkPropertyMetadata(10.0));

        public static readonly DependencyProperty SelectedAreaMinHeightProperty = DependencyProperty.Register(
            nameof(SelectedAreaMinHeight), typeof(double), typeof(AreaSelectorUserControl),
            new FrameworkPropertyMetadata(10.0));

        public AreaSelectorUserControl()
        {
            InitializeComponent();

            // Triggers for screen resize
            SizeChanged += (sender, args) =>
            {
                // Do not trigger when windowing scaling is disabled
                if (!ScaleSelectedArea) return;

                // A dimension that did not change counts as not growing. Its coefficient stays 1
                // below, so multiplying leaves its values unchanged.
                var isWidthGrowing = args.NewSize.Width > args.PreviousSize.Width;
                var isHeightGrowing = args.NewSize.Height > args.PreviousSize.Height;

                var widthChangedCoef = 1.0d;
                var heightChangedCoef = 1.0d;

                // The coefficient is always the smaller size over the larger, so it is at most 1.
                // The code divides when growing and multiplies when shrinking, and both amount to
                // scaling by new over previous. Example: width 400 to 800 gives 0.5, so Left 100
                // becomes 200; width 800 to 400 also gives 0.5, so Left 100 becomes 50.
                if (args.WidthChanged)
                    widthChangedCoef = isWidthGrowing
                        ? args.PreviousSize.Width / args.NewSize.Width
                        : args.NewSize.Width / args.PreviousSize.Width;

                if (args.HeightChanged)
                    heightChangedCoef = isHeightGrowing
                        ? args.PreviousSize.Height / args.NewSize.Height
                        : args.NewSize.Height / args.PreviousSize.Height;

                var left = isWidthGrowing ? SelectedArea.Left / widthChangedCoef : SelectedArea.Left * widthChangedCoef;
                var top = isHeightGrowing ? SelectedArea.Top / heightChangedCoef : SelectedArea.Top * heightChangedCoef;
                var width = isWidthGrowing
                    ? SelectedArea.Width / widthChangedCoef
                    : SelectedArea.Width * widthChangedCoef;
                var height = isHeightGrowing
                    ? SelectedArea.Height / heightChangedCoef
                    : SelectedArea.Height * heightChangedCoef;

                // Growing from a previous size of 0 gives a coefficient of 0, and dividing by it
                // gives infinity or NaN. In that case the old component is kept instead.
                var newSelectedArea = new Rect(
                    double.IsNaN(left) || double.IsInfinity(left) ? SelectedArea.Left : left,
                    double.IsNaN(top) || double.IsInfinity(top) ? SelectedArea.Top : top,
                    double.IsNaN(width) || double.IsInfinity(width) ? SelectedArea.Width : width,
                    double.IsNaN(height) || double.IsInfinity(height) ? SelectedArea.Height : height
                );
                // Assigning through the dependency property runs PropertyChangedCallback, which
                // moves Windowing, and pushes the scaled rectangle to any two-way binding.
                SelectedArea = newSelectedArea;
            };
        }

        public Rect SelectedArea
        {
            get => (Rect)GetValue(SelectedAreaProperty);
            set => SetValue(SelectedAreaProperty, value);
        }

        public bool ScaleSelectedArea
        {
            get => (bool)GetValue(ScaleSelectedAreaProperty);
            set => SetValue(ScaleSelectedAreaProperty, value);
        }

        public double SelectedAreaMinWidth
        {
            get => (double)GetValue(SelectedAreaMinWidthProperty);
            set => SetValue(SelectedAreaMinWidthProperty, value);
        }

        public double SelectedAreaMinHeight
        {
            get => (double)GetValue(SelectedAreaMinHeightProperty);
            set => SetValue(SelectedAreaMinHeightProperty, value);
        }

        /// <summary>
        /// Runs in one direction only, from SelectedArea to the element. It copies the rectangle
        /// onto Windowing's canvas position and size with no clamping to MainContent or to the
        /// minimum size. WPF invokes it only when the new Rect differs from the old one.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (AreaSelectorUserControl)d;
            var newSelectedArea = (Rect)e.NewValue;

            Canvas.SetLeft(control.Windowing, newSelectedArea.Left);
            Canvas.SetTop(control.Windowing, newSelectedArea.Top);
            control.Windowing.Width = newSelectedArea.Width;
            control.Windowing.Height = newSelectedArea.Height;
        }

        /// <summary>
        /// Moves Windowing by the drag delta while keeping it wholly inside MainContent. Each axis
        /// is tested on its own, so a diagonal drag against one edge still slides along the other.
        /// A step that would cross an edge is dropped, not clamped. Setting Handled stops the event
        /// from bubbling further.
        /// </summary>
        private void OnMoveDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var originalLeft = Canvas.GetLeft(Windowing) + e.HorizontalChange;
            var originalTop = Canvas.GetTop(Windowing) + e.VerticalChange;
            if (originalLeft >= 0 && originalLeft + Windowing.Width <= MainContent.ActualWidth)
                Canvas.SetLeft(Windowing, originalLeft);
            if (originalTop >= 0 && originalTop + Windowing.Height <= MainContent.ActualHeight)
                Canvas.SetTop(Windowing, originalTop);
            e.Handled = true;
        }

        /// <summary>
        /// The sending Thumb's alignment tells which edges it drags. A Top or Bottom
        /// VerticalAlignment picks the top or bottom edge, and a Left or Right HorizontalAlignment
        /// picks the left or right edge. A corner thumb therefore changes both axes, and any other
        /// alignment leaves that axis alone. Only Windowing changes here; SelectedArea is not
        /// updated.
        /// </summary>
        private void OnResizeDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var thumb = (System.Windows.Controls.Primitives.Thumb)sender;
            var currentVerticalAlignment = thumb.VerticalAlignment;

            switch (currentVerticalAlignment)
            {
                case VerticalAlignment.Top:
                    // Moving the top edge changes the height by the opposite amount, so the bottom
                    // stays put. Example: top 50, height 100 and delta -20 give top 30 and height
                    // 120. The step is rejected if top would fall below 0 or height below
                    // SelectedAreaMinHeight.
                    var originalTop = Canvas.GetTop(Windowing) + e.VerticalChange;
                    var originalHeight = Windowing.Height - e.VerticalChange;
                    if (!(originalTop < 0) && !(originalHeight < SelectedAreaMinHeight))
                    {
                        Canvas.SetTop(Windowing, originalTop);
                        Windowing.Height = originalHeight;
                    }

                    break;
                case VerticalAlignment.Bottom:
                    // The bottom edge changes only the height. The height must stay at least the
                    // minimum, and the bottom must not pass MainContent.ActualHeight.
                    var newHeight = Windowing.Height + e.VerticalChange;
                    if (!(newHeight < SelectedAreaMinHeight) &&
                        !(Canvas.GetTop(Windowing) + newHeight > MainContent.ActualHeight))
                        Windowing.Height = newHeight;
                    break;
            }

            var currentHorizontalAlignment = thumb.HorizontalAlignment;

            switch (currentHorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    // Follows the same rule as the top edge on the horizontal axis. The right edge
                    // stays fixed, left must not go below 0 and width must not go below
                    // SelectedAreaMinWidth.
                    var originalLeft = Canvas.GetLeft(Windowing) + e.HorizontalChange;
                    var originalWidth = Windowing.Width - e.HorizontalChange;
                    if (!(originalLeft < 0) && !(originalWidth < SelectedAreaMinWidth))
                    {
                        Canvas.SetLeft(Windowing, originalLeft);
                        Windowing.Width = originalWidth;
                    }

                    break;
                case HorizontalAlignment.Right:
                    var newWidth = Windowing.Width + e.HorizontalChange;
                    if (!(newWidth < SelectedAreaMinWidth) && !(Canvas.GetLeft(Windowing) + newWidth >
                        MainContent.ActualWidth))
                        Windowing.Width = newWidth;
                    break;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Publishes the element's final position and size once per move drag rather than on every
        /// delta. The callback this triggers writes the same values back onto Windowing.
        /// </summary>
        private void OnMoveDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            SelectedArea = new Rect(
                Canvas.GetLeft(Windowing),
                Canvas.GetTop(Windowing),
                Windowing.Width,
                Windowing.Height);
        }
    }
}
