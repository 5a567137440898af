/*
 * Fits a graph's axes to a set of XYZ points. The X and Y extents of the data, the axis lengths
 * and the tick count go to AxisUtilities for limits and spacings. Only the X spacing is then
 * capped before all six values are applied to the graph.
 */
using GarviTor.Tools.A2CViewer.GraphUtilities;
using GarviTor.Maths.GraphUtilities;
using GarviTor.Spatial;
using GarviTor.WPF.LiveCharts.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.A2CViewer.CommonWPF.CommonWPF;

public static class A2CSharedMethods
{
    public static void SetPlotAxisScaling(GraphsViewModel graph, IEnumerable<GeoXYZDataPoint> xyzData,
        double xAxisLength, double yAxisLength, int graphTicks,
        out double xAxisMin, out double xAxisMax, out double yAxisMin, out double yAxisMax)
    {
        // The point sequence is enumerated four times, once for each Min and Max call.
        AxisUtilities.GetEqualPointsPerAxisLength(
            xyzData.Min(x => x.X), xyzData.Max(x => x.X),
            xAxisLength, graphTicks,
            xyzData.Min(x => x.Y), xyzData.Max(x => x.Y),
            yAxisLength, graphTicks,
            out xAxisMin, out xAxisMax, out yAxisMin, out yAxisMax, out var xAxisTickSpacing, out var yAxisTickSpacing);

        // The cap allows two more ticks than requested; the Y spacing is used unchanged.
        CommonGraphUtilities.DontHaveTooManyTicks(xAxisMin, xAxisMax, graphTicks + 2, ref xAxisTickSpacing);

        CommonGraphUtilities.SetXYGraphProperties(graph, xAxisMin, xAxisMax,
            yAxisMin, yAxisMax, xAxisTickSpacing, yAxisTickSpacing);
    }

}
