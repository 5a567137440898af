/*
 * Read-only adapter exposing a filter's name and state for binding. It raises no change
 * notifications, so later changes to the filter are not pushed to the view.
 */
using PointsLib.Filtering;

namespace UserInterfaceLibrary.Filtering.Controls
{
    internal class FilterViewModel
    {
        private IPointFilter _point_filter;

        public string FilterName { get { return _point_filter.FilterName; } }

        public string FilterState { get { return _point_filter.FilterState; } }

        public FilterViewModel(IPointFilter filter)
        {
            _point_filter = filter;
        }
    }
}
