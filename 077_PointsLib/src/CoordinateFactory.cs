using MathsLib;
using PointsLib.Rendering;

namespace PointsLib
{
    /// <summary>
    /// Single place that picks the concrete point type for each kind of coordinate.
    /// </summary>
    public static class CoordinateFactory
    {
        /// <summary>
        /// Creates a 2D straight Cartesian coordinat from the given x and y coordinates.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <returns>A straight Cartesian 2D coordinate.</returns>
        public static I2DCoordinate Create2DCartesian(double x, double y) => new PointXY(x, y);


        /// <summary>
        /// Creates a 3D straight cartesian coordinate from the given x,y and z coordinates.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        /// <returns>A straight Cartesian 3D coordinate.</returns>
        public static I3DCoordinate Create3DCartesian(double x, double y, double z)
            => PointFactory.Create3DCartesian(x, y, z);

        /// <summary>
        /// Copies the vectors values into a 3D straight cartesian coordinate.
        /// </summary>
        /// <param name="vec">The vector to copy the values from.</param>
        /// <returns>A straight cartesian coordinate.</returns>
        public static I3DCoordinate Create3DCartesian(Vector3d vec)
            => PointFactory.Create3DCartesian(vec);

        /// <summary>
        /// Copies the quaternions values into a straight cartesian coordinate.
        /// </summary>
        /// <param name="quat">The quaternion to copy the values from.</param>
        /// <returns>A straight cartesian coordinate.</returns>
        public static I3DCoordinate Create3DCartesian(Quaternion quat)
            => PointFactory.Create3DCartesian(quat);



        /// <summary>
        /// Creates a timestamped Cartesian coordinate from the given x, y and z coordinates and the given time.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        /// <returns>A Cartesian 3D coordinate with time.</returns>
        public static I4DCoordinate Create4DCartesian(double x, double y, double z, System.DateTime datetime) => new PointXYZt(x, y, z, datetime);

        /// <summary>
        /// Creates a 3D spherical polar coordinate from the given r, theta and phi components - note that r is the distance to the origin, phi is the angle between r and the z axis and theta is the angle between r and the y axis.
        /// </summary>
        /// <param name="r">distance to the origin</param>
        /// <param name="theta">angle between r and the y axis</param>
        /// <param name="phi">angle between r and the z axis.</param>
        /// <returns>A spherical polar coordinate.</returns>
        public static I3DCoordinate Create3DSphericalPolar(double r, Angle theta, Angle phi)
            => PointFactory.Create3DSphericalPolar(r, theta, phi);

        //Method to create a 3DCartesian Colourable Point. Used to create colourable points with colours 
        public static IColourable3DPoint CreateColourable3DCartesian(double x, double y, double z, byte r, byte g, byte b)
            => new ColourablePoint<I3DCoordinate>(Create3DCartesian(x, y, z), r, g, b);

        //Method to create a 3DCartesian Colourable Point. Used for the case where we already have a point that we can pass in directly
        public static IColourable3DPoint CreateColourable3DCartesian(I3DCoordinate point, byte r, byte g, byte b)
            => new ColourablePoint<I3DCoordinate>(point, r, g, b);

        //Method to create a 4D version of SphericalPolar. Calls Create4DCartesian to output a 4D cartesian coordinate.
        public static I4DCoordinate Create4DSphericalPolar(double r, Angle theta, Angle phi, System.DateTime datetime)
        {
            // This converts with theta measured from the z axis and phi as the azimuth, which is
            // the opposite of what the Create3DSphericalPolar summary says. For example, r=1,
            // theta=90°, phi=0 gives (1, 0, 0).
            var x = r * System.Math.Sin(theta) * System.Math.Cos(phi);
            var y = r * System.Math.Sin(theta) * System.Math.Sin(phi);
            var z = r * System.Math.Cos(theta);

            return Create4DCartesian(x, y, z, datetime);
        }

        /// <summary>
        /// Returns a point that carries both an intensity and a tag byte.
        /// </summary>
        public static I3DIntenseTaggedPoint CreateIntensity3DCartesian(double x, double y, double z, byte intensity, byte tag)
            => new LivoxPoint(x, y, z, intensity, tag);

        public static I3DIntensityPoint CreateIntensity3DCartesian(double x, double y, double z, byte intensity)
            => new PointXYZi(x, y, z, intensity);

        /// <summary>
        /// Use this one when the intensity needs more range than a byte.
        /// </summary>
        public static I3D16BitIntensityPoint Create16BitIntensity3DCartesian(double x, double y, double z, ushort intensity)
            => new PointXYZi16(x, y, z, intensity);

        /// <summary>
        /// Keeps the echo and scan line numbers along with the position and intensity.
        /// </summary>
        public static ISICKScannerPoint3D CreateSR50PointCartesian(double x, double y, double z, byte intensity, int echoNumber, int scanLineNumber)
            => new SR50Point(x, y, z, intensity, echoNumber, scanLineNumber);

        public static I3DIntenseTaggedPoint CreateIntensity3DCartesian(Vector3d vec, byte intensity, byte tag)
            => new LivoxPoint(vec.X, vec.Y, vec.Z, intensity, tag);
    }
}
