/*
 * Options for labelling points by static number or by control point name.
 */
using System.ComponentModel;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    public enum DataLabelSource
    {
        [Description("Static Number")]
        StaticNumber,

        [Description("Control Point Name")]
        ControlPoint
    }
}
