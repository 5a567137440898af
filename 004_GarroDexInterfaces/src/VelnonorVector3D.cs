/*
 * Immutable 3D vector with components I, J and K, set only through the constructor. No
 * normalization is done, so (3, 0, 4) is kept as given with length 5, and the default value is the
 * zero vector.
 */
namespace GarroDex.Interfaces
{
    public struct VelnonorVector3D
    {
        private double _I;
        private double _J;
        private double _K;

        public VelnonorVector3D(double I, double J, double K)
        {
            this._I = I;
            this._J = J;
            this._K = K;
        }

        public double I
        {
            get
            {
                return _I;
            }
        }
        public double J
        {
            get
            {
                return _J;
            }
        }
        public double K
        {
            get
            {
                return _K;
            }
        }
    }
}
