/*
 * Immutable 3D point whose X, Y and Z doubles are set only through the constructor.
 * default(VelnonorPoint3D) or new VelnonorPoint3D() yields the origin 0, 0, 0, because struct
 * fields start at zero.
 */
namespace GarroDex.Interfaces
{
    public struct VelnonorPoint3D
    {
        private double _X;
        private double _Y;
        private double _Z;

        public VelnonorPoint3D(double X, double Y, double Z)
        {
            this._X = X;
            this._Y = Y;
            this._Z = Z;
        }

        public double X
        {
            get
            {
                return _X;
            }
        }
        public double Y
        {
            get
            {
                return _Y;
            }
        }
        public double Z
        {
            get
            {
                return _Z;
            }
        }
    }
}
