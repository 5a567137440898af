/*
 * Immutable three-component vector with readonly I, J and K; default(VelnonorVector3D) is the zero
 * vector.
 */
using System;

namespace GarroDex.Server.Math
{

    public struct VelnonorVector3D
    {

        public readonly double I;
        public readonly double J;
        public readonly double K;

        public VelnonorVector3D(double i, double j, double k)
        {
            I = i;
            J = j;
            K = k;
        }

    }

}
