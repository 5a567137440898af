namespace GarroDex.Server.Math
{

    /// <summary>
    /// Immutable position with readonly X, Y and Z; default(VelnonorPoint3D) is the origin.
    /// </summary>
    public struct VelnonorPoint3D
    {

        public readonly double X;
        public readonly double Y;
        public readonly double Z;

        public VelnonorPoint3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

    }

}
