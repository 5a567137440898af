/*
 * 3D geo-referenced coordinate with a timestamp as its fourth dimension.
 */
using PointsLib.Navigation;
using System;

namespace PointsLib
{
    public interface I4DCoordinate : I3DCoordinate, IGeoCoordinate
    {
        DateTime Time { get; }
    }
}
