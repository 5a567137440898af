/*
 * Options for which axis runs horizontally, each with a display description.
 */
using System.ComponentModel;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    public enum AxisOrientation
    {
        [Description("X Horizontal/Y Vertical")]
        Horizontal,

        [Description("X Vertical/Y Horizontal")]
        Vertical
    }
}
