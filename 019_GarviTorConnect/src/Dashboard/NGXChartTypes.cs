/*
 * Chart kinds whose Description attributes hold chart type identifier strings. BarChart and
 * GroupedBarChart share the identifier "bar-vertical-2d".
 */
using System.ComponentModel;

namespace GarviTor.Connect.Dashboard
{
    public enum NGXChartTypes
    {
        [Description("bubble-chart")]
        BubbleChart,

        [Description("bar-vertical-2d")]
        BarChart,
        [Description("line-chart")]
        LineChart,
        [Description("bar-vertical-2d")]
        GroupedBarChart
    }
}
