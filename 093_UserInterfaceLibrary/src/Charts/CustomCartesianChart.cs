/*
 * Keeps chart tooltips inside the plot by flipping each one toward the centre of the canvas.
 */
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;

namespace UserInterfaceLibrary.Charts
{
    public class CustomCartesianChart : CartesianChart
    {
        protected override System.Windows.Point GetTooltipPosition(ChartPoint senderPoint)
        {
            double x = senderPoint.ChartLocation.X;
            double y = senderPoint.ChartLocation.Y;

            // A point past the midpoint gets the tooltip to its left or above it, with a 5-pixel
            // gap; any other point gets it to the right or below.
            x = x > Canvas.ActualWidth / 2 ? x - DataTooltip.ActualWidth - 5 : x + 5;
            y = y > Canvas.ActualHeight / 2 ? y - DataTooltip.ActualHeight - 5 : y + 5;

            return new System.Windows.Point(x, y);
        }
    }
}
