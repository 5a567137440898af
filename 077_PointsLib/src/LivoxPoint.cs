/*
 * Cartesian point carrying a byte intensity and a byte tag; both clone methods build a new
 * LivoxPoint that copies those two values.
 */
using MathsLib;
using System;

namespace PointsLib
{
    public class LivoxPoint : PointXYZ, I3DIntenseTaggedPoint
    {
        public byte Tag { get; set; }
        public byte Intensity { get; set; } = Byte.MinValue;

        public LivoxPoint(double x, double y, double z, byte intensity, byte tag) : base(x, y, z)
        {
            Intensity = intensity;
            Tag = tag;
        }

        /// <summary>
        /// This constructor leaves Intensity at Byte.MinValue (0) and Tag at 0.
        /// </summary>
        public LivoxPoint(double p_x, double p_y, double p_z) : base(p_x, p_y, p_z) { }

        /// <summary>
        /// Position comes from coord; intensity and tag come from this point.
        /// </summary>
        public I3DIntenseTaggedPoint DeepCloneAt(I3DCoordinate coord) => new LivoxPoint(coord.X, coord.Y, coord.Z, Intensity, Tag);

        public I3DIntenseTaggedPoint DeepClone() => new LivoxPoint(X, Y, Z, Intensity, Tag);
    }
}
