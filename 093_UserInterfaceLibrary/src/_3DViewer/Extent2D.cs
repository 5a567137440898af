/*
 * Computes the axis-aligned X/Y bounding box of a sequence of 2D coordinates, casting each
 * coordinate to float.
 */
using PointsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UserInterfaceLibrary._3DViewer
{
    internal class Extent2D : I2DExtent
    {
        internal static I2DExtent From<T>(IEnumerable<T>? model) where T : I2DCoordinate
        {
            // Null or empty input returns the shared Zero instance, whose bounds are all 0, rather
            // than a new extent.
            if (model is null || model.Any() == false)
            {
                return Zero;
            }
            Extent2D ext = new Extent2D();
            // The infinite seeds make the first point set every bound; for example, points (1,5)
            // and (3,2) give MinX 1, MaxX 3, MinY 2 and MaxY 5.
            ext.MaxX = ext.MaxY = float.NegativeInfinity;
            ext.MinX = ext.MinY = float.PositiveInfinity;
            model.Iterate(p =>
            {
                ext.MaxX = Math.Max(ext.MaxX, (float)p.X);
                ext.MaxY = Math.Max(ext.MaxY, (float)p.Y);
                ext.MinX = Math.Min(ext.MinX, (float)p.X);
                ext.MinY = Math.Min(ext.MinY, (float)p.Y);
            });
            return ext;
        }

        private Extent2D() { }

        public static readonly I2DExtent Zero = new Extent2D();

        public float MaxX { get; private set; }

        public float MaxY { get; private set; }

        public float MinX { get; private set; }

        public float MinY { get; private set; }
    }
}
