using PointsLib.Maths;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib
{
    /// <summary>
    /// Extensions for a collection of clasess that implement ILaserPoint
    /// </summary>
    public static class LaserPointSetExtensions
    {
        /// <summary>
        /// Sets the colour of each point by which of 256 histogram bins its deviation falls into.
        /// </summary>
        public static void ColourByDeviation<T>(this IEnumerable<T> laser_points) where T : ILaserPoint
        {
            //Don't bother if the points is empty
            if (!laser_points.Any())
                return;

            // The points are enumerated several times, so the input should be a collection that
            // can be enumerated again.
            Histogram h = new Histogram(laser_points.Select<T, double>(dp => dp.Deviation), 256);

            List<double> keys = h.Frequencies.Keys.ToList();

            // Takes the first key that is at or below the value. If the keys are ordered so that
            // none is at or below a value, First throws.
            laser_points.Iterate(lp => lp.Colour = Maths.ColourByDeviation.GetColourByDeviation(keys.First(r => r <= lp.Deviation)));
        }

        /// <summary>
        /// The same binning as ColourByDeviation, but applied to reflectance.
        /// </summary>
        public static void ColourByReflectance<T>(this IEnumerable<T> laser_points) where T : ILaserPoint
        {
            //Don't bother if the points is empty
            if (!laser_points.Any())
                return;

            Histogram h = new Histogram(laser_points.Select<T, double>(dp => dp.Reflectance), 256);

            List<double> keys = h.Frequencies.Keys.ToList();

            laser_points.Iterate(lp => lp.Colour = Maths.ColourByReflectance.GetColourByReflectance(keys.First(r => r <= lp.Reflectance)));
        }

    }
}
