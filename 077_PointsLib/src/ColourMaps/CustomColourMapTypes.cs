/*
 * Names which custom limits a colour map accepts: a minimum and maximum, a single range, both, or
 * none.
 */
using System;

namespace PointsLib.ColourMaps
{
    public enum CustomColourMapTypes
    {
        MinMax,
        Range,
        Both,
        None
    }
}
