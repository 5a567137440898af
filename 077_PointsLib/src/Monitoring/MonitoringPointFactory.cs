using System;
using System.Linq;
using MathsLib;

namespace PointsLib.Monitoring
{
    /// <summary>
    /// This static class is a central point for the creation of <see cref="IMonitorable"/> points and <see cref="IDisplacedPoint"/> objects
    /// </summary>
    public static class MonitoringPointFactory
    {
        #region Monitoring Points Creation

        /// <summary>
        /// Creates a monitoring point from the specified spherical coordinates given
        /// </summary>
        /// <param name="r">The normal distance from the origin</param>
        /// <param name="theta">The inclination angle from the zenith</param>
        /// <param name="phi">The azimuth angle from the x-axis on the x-y plane</param>
        /// <returns></returns>
        public static IMonitorable CreateMonitoringPointFromSphericalCoordinates(double r, Angle theta, Angle phi)
        {
            // Theta is measured from the z axis and phi from the x axis, so r = 2, theta = 90
            // degrees, phi = 0 gives (2, 0, 0), and theta = 0 gives (0, 0, 2) whatever phi is.
            var x = r * Math.Sin(theta) * Math.Cos(phi);
            var y = r * Math.Sin(theta) * Math.Sin(phi);
            var z = r * Math.Cos(theta);
            return MonitorableFactory.CreateCartesian(x, y, z);
        }

        /// <summary>
        /// Creates a monitoring point from the given x,y and z coordinates
        /// </summary>
        /// <param name="x">The x location of the point</param>
        /// <param name="y">The y location of the point</param>
        /// <param name="z">The z location of the point</param>
        /// <returns></returns>
        public static IMonitorable CreateMonitoringPoint(double x, double y, double z)
        {
            return MonitorableFactory.CreateCartesian(x, y, z);
        }

        /// <summary>
        /// Creates a monitoring point at the given x,y and z coordinates, and with the given intensity
        /// </summary>
        /// <param name="x">The x coordinate of the point</param>
        /// <param name="y">The y coordinate of the point</param>
        /// <param name="z">The z coordinate of the point</param>
        /// <param name="intensity">The intensity of the point</param>
        /// <returns></returns>
        public static IMonitorable CreateMonitoringPoint(double x, double y, double z, byte intensity)
        {
            // This overload builds the point directly so the 8 bit intensity can be set; the other
            // overloads go through MonitorableFactory and carry no intensity.
            return new MonitoringPoint3D(new Vector3d(x, y, z)) { Intensity = intensity };
        }

        /// <summary>
        /// Creates a monitoring point at the given x,y and z coordinates, and with the given intensity
        /// </summary>
        /// <param name="x">The x coordinate of the point</param>
        /// <param name="y">The y coordinate of the point</param>
        /// <param name="z">The z coordinate of the point</param>
        /// <param name="intensity">The intensity of the point</param>
        /// <returns></returns>
        public static IMonitorable CreateMonitoringPoint(double x, double y, double z, ushort intensity)
        {
            // Only Intensity16 is set here, so the 8 bit Intensity stays at its default of zero.
            return new MonitoringPoint3D(new Vector3d(x, y, z)) { Intensity16 = intensity };
        }
        /// <summary>
        /// Creates a monitoring point from the given Vector3d
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static IMonitorable CreateMonitoringPointFromVector(Vector3d vec)
        {
            return MonitorableFactory.CreateCartesian(vec);
        }
        /// <summary>
        /// Creates a monitoring point with a unique id
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static IMonitorableWithID CreateMonitoringPointWithID(double x, double y, double z)
        {
            // Each call gets a fresh identifier, so two points created at the same coordinates
            // still stay distinct.
            return new Technical.MonitoringPointWithID(x,y,z);
        }
        #endregion Monitoring Points Creation

        #region Displaced Point Creation

        /// <summary>
        /// Creates a monitoring point with a displacement reference to the original monitoring point
        /// </summary>
        /// <param name="reference">The original monitoring point</param>
        /// <param name="offset">The displacement between the original monitoring point and the changed monitoring point</param>
        /// <returns></returns>
        public static IDisplacedPoint CreateDisplacedPoint(IMonitorable reference, Vector3d offset)
        {
            // This overload gives the displaced point no scanner location, so the pseudo point
            // places the scanner at the origin.
            return new PointsLib.Monitoring.Technical.MonitoringPsuedoPoint(reference, offset);
        }

        #endregion Displaced Point Creation
    }
}
