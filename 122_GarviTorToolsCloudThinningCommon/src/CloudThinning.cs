/*
 * Declares the thinning methods and the per-cell point retention rules, each with a display name
 * in its Description attribute that other code can match against or show.
 */
using System.ComponentModel;
using GarviTor.General.Extensions;

namespace GarviTor.Tools.CloudThinning.Common
{
    public enum ThinningMethod
    {
        [Description("Density")] Density,

        [Description("2D Grid")] TwoDGrid,

        [Description("3D Grid")] ThreeDGrid
    }

    public enum PointRetentionType
    {
        [Description("Highest Point")] HighestPoint,

        [Description("Median Height")] MedianHeight,

        [Description("Lowest Height")] LowestHeight,

        [Description("Central")] Central,

        [Description("Average")] Average,
    }
}
