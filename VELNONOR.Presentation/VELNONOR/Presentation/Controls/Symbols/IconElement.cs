/*
 * Hosts at most one visual child, supplied by a subclass through AddIconElementView. Measuring
 * reports the child's desired size, and arranging gives the child all of the final bounds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VELNONOR.Presentation.Controls.Symbols
{
    /// <summary>
    /// Base of the icon controls: it hosts the one element that draws the icon, laid out inside its padding.
    /// </summary>
    public abstract class IconElement : Control
    {
        private UIElement _view;

        protected void AddIconElementView(UIElement view)
        {
            // When a view is replaced, the old one leaves the visual tree before the new one
            // joins.
            if (_view != null)
            {
                RemoveVisualChild(_view);
            }

            _view = view;
            AddVisualChild(view);
            // A new child can change the desired size, so layout must run again.
            InvalidateMeasure();
        }

        protected override int VisualChildrenCount => _view == null ? 0 : 1;

        protected override Visual GetVisualChild(int index) => _view;

        protected override Size MeasureOverride(Size constraint)
        {
            if (_view == null)
            {
                // With no child, the control asks for no space.
                return new Size();
            }

            _view.Measure(constraint);
            return _view.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _view?.Arrange(new Rect(arrangeBounds));
            // The control takes all the space it is given, not only the child's size.
            return arrangeBounds;
        }
    }
}
