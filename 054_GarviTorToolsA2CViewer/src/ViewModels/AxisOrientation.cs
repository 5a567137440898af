using System.ComponentModel;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    /// <summary>
    /// Which coordinate is drawn horizontally on a chart.
    /// </summary>
    public enum AxisOrientation
    {
        [Description("X Horizontal/Y Vertical")]
        XY,

        [Description("X Vertical/Y Horizontal")]
        YX
    }
}
