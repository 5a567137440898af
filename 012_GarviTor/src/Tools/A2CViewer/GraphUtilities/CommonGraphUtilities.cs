/*
 * Helpers that limit how many ticks an axis shows and apply axis limits, tick spacings and label
 * rotation to a graph view model.
 */
using GarviTor.Maths.GraphUtilities;
using GarviTor.WPF.LiveCharts.ViewModels;

namespace GarviTor.Tools.A2CViewer.GraphUtilities
{
    public static class CommonGraphUtilities
    {
        public static void DontHaveTooManyTicks(double axisMin, double axisMax, int requiredNumberOfTicks, ref double tickSpacing)
        {
            var axisRange = axisMax - axisMin;
            // The tick count is truncated to an int. For example, range 0 to 100 with spacing 5
            // gives 20 ticks; if 12 are required, the spacing becomes the rounded value of 100 /
            // 12.
            if ((int)(axisRange / tickSpacing) > requiredNumberOfTicks)
            {
                tickSpacing = AxisUtilities.GetRoundedAxisRange(axisRange / requiredNumberOfTicks, false);
            }
        }


        public static void SetXYGraphProperties(GraphsViewModel graph, double xAxisMin, double xAxisMax,
            double yAxisMin, double yAxisMax, double xAxisTickSpacing, double yAxisTickSpacing)
        {
            graph.SetAxisMinMaxAndTickSpacing(xAxisMin, xAxisMax, xAxisTickSpacing,
                yAxisMin, yAxisMax, yAxisTickSpacing);
            // Every graph set up here gets the same Y label rotation.
            graph.YAxisLabelsRotation = 60d;
        }
    }
}
