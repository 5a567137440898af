/*
 * Planar laser return combining colour, position and deep cloning with a timestamp and writable
 * amplitude, reflectance, deviation and echo classification.
 */
using System;
using PointsLib.Rendering;

namespace PointsLib
{
    public interface I2DLaserPoint : IColourable2DPoint, I2DCoordinate, IDeepCloneable2DCoordinate<I2DLaserPoint>
    {
        DateTime Time { get; }
        double Amplitude { get; set; }
        double Reflectance { get; set; }
        double Deviation { get; set; }
        LaserEcho Echo { get; set; }
    }
}
