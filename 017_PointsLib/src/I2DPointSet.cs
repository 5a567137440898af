/*
 * Enumerable planar point set exposing its bounds in X, Y and polar angle plus mean X and Y,
 * covariant in T.
 */
using MathsLib;
using System.Collections;
using System.Collections.Generic;

namespace PointsLib
{
    public interface I2DPointSet<out T> : IEnumerable<T> where T : I2DCoordinate
    {
        double MaxX { get; }
        double MinX { get; }
        double MinY { get; }
        double MaxY { get; }
        Angle MinPhi { get; }
        Angle MaxPhi { get; }
        double MeanX { get; }
        double MeanY { get; }
    }
}
