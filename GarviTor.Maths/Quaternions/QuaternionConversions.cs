using System;
using System.Numerics;

namespace GarviTor.Maths.Quaternions
{
    /// <summary>
    /// Roll, pitch and heading in degrees to and from orientation quaternions. The rotation is
    /// heading about Z, then pitch about Y, then roll about X (R = Rz(h) Ry(p) Rx(r)).
    /// </summary>
    public static class QuaternionConversions
    {
        private const double s_DegreesToRadians = Math.PI / 180.0;

        public static void QuaternionFromRPH(double roll, double pitch, double heading, out double qw, out double qx, out double qy, out double qz)
        {
            double cr = Math.Cos(roll * s_DegreesToRadians / 2), sr = Math.Sin(roll * s_DegreesToRadians / 2);
            double cp = Math.Cos(pitch * s_DegreesToRadians / 2), sp = Math.Sin(pitch * s_DegreesToRadians / 2);
            double ch = Math.Cos(heading * s_DegreesToRadians / 2), sh = Math.Sin(heading * s_DegreesToRadians / 2);

            qw = cr * cp * ch + sr * sp * sh;
            qx = sr * cp * ch - cr * sp * sh;
            qy = cr * sp * ch + sr * cp * sh;
            qz = cr * cp * sh - sr * sp * ch;
        }

        public static void QuaternionFromRPH(double roll, double pitch, double heading, out Quaternion quaternion)
        {
            QuaternionFromRPH(roll, pitch, heading, out double qw, out double qx, out double qy, out double qz);
            quaternion = new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        /// <summary>
        /// Roll, pitch and heading in degrees of the (normalised) quaternion; pitch is held to
        /// ±90° at the poles.
        /// </summary>
        public static void RPHFromQuaternions(Quaternion quaternion, out double roll, out double pitch, out double heading)
        {
            var q = Quaternion.Normalize(quaternion);
            double w = q.W, x = q.X, y = q.Y, z = q.Z;

            roll = Math.Atan2(2 * (w * x + y * z), 1 - 2 * (x * x + y * y)) / s_DegreesToRadians;
            pitch = Math.Asin(Math.Clamp(2 * (w * y - z * x), -1.0, 1.0)) / s_DegreesToRadians;
            heading = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (y * y + z * z)) / s_DegreesToRadians;
        }
    }
}
