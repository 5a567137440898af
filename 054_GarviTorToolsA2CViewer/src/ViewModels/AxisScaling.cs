/*
 * Options for scaling graph axes equally or stretching them to fit the points.
 */
using System.ComponentModel;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    public enum AxisScaling
    {
        [Description("X/Y Scales Equal")]
        XYEqual,

        [Description("Stretch to Fit")]
        FitToPoints
    }
}
