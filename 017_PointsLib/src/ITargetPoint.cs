using System;
using PointsLib.Rendering;

namespace PointsLib
{
    /// <summary>
    /// A coloured laser return used in target search: reflectance, echo, deviation and time.
    /// </summary>
    public interface ITargetPoint : IColourable3DPoint
    {
        double Reflectance { get; set; }
        LaserEcho Echo { get; set; }
        double Deviation { get; set; }
        DateTime Time { get; set; }
    }
}
