/*
 * Colours every point in a displaced point set from a scalar derived from its displacement,
 * looking up the colour in a map and writing it into the point's own RGB bytes. The loops run in
 * parallel, and each iteration writes only to the point it is handed. One overload builds its own
 * map from a value range and projects the displacement onto the point's position direction. The
 * other takes a caller's map, uses the signed displacement magnitude, and darkens the colour.
 */
using System;
using System.Linq;
using PointsLib;
using PointsLib.Rendering;
using PointsLib.Monitoring.Colour;
using System.Threading.Tasks;

namespace PointsLib.Monitoring
{
    public static class DisplacedPointSetExtensions
    {
        public static void ColourPointsByDisplacement<T>(this I3DPointSet<T> displaced_points, double min_colour_range, double max_colour_range)
           where T : IDisplacedPoint
        {
            // Values outside min_colour_range to max_colour_range are handled by whatever
            // ColourMapPPL does with them.
            ColourMap cm = new ColourMapPPL(min_colour_range, max_colour_range);
            System.Threading.Tasks.Parallel.ForEach(displaced_points, dp =>
            {
                // The displacement is projected onto the unit vector from the origin to the
                // point's own position, not its reference point, so only the radial part of the
                // movement sets the colour.
                var si = dp.Displacement.Dot(dp.AsVector3d().Normalised);
                var colour = cm.GetColor(si);
                dp.Red = colour.R;
                dp.Green = colour.G;
                dp.Blue = colour.B;
            });
        }

        public static void ColourPointsByDisplacement<T>(this I3DPointSet<T> displaced_points, IColourMap cm)
           where T : IDisplacedPoint
        {
            displaced_points.AsParallel().ForAll(dp =>
            {
                // The full displacement length is signed by whether it points with (+) or against
                // (-) the reference point's position vector. A zero dot product gives 0 whatever
                // the length.
                var si = Math.Sign(dp.Displacement.Dot(dp.ReferencePoint.AsVector3d())) * dp.Displacement.Magnitude;
                var colour = cm.GetColor(si);
                // Each channel is scaled to 75% and truncated, for example 200 becomes 150 and 255
                // becomes 191.
                dp.Red = (byte)(colour.R * 0.75);
                dp.Green = (byte)(colour.G * 0.75);
                dp.Blue = (byte)(colour.B * 0.75);
            });
        }
    }
}
