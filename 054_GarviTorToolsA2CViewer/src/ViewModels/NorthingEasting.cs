/*
 * Options for which coordinate holds northing and which holds easting, with display descriptions.
 */
using System.ComponentModel;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    public enum NorthingEasting
    {
        [Description("Easting X Northing Y")]
        NorthYEastX,

        [Description("Easting Y Northing X")]
        NorthXEastY
    }
}
