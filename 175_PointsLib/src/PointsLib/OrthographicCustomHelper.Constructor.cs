using MathsLib;
using PointsLib.Maths;

namespace PointsLib
{
    // The constructor of OrthographicCustomHelper (its Solution is in OrthographicCustomHelper.cs).
    public partial class OrthographicCustomHelper
    {
        /// <summary>
        /// The rows of the matrix are the plane's u and v axes, so Solution gives the point's
        /// coordinates along u and v measured from the plane's point.
        /// </summary>
        public OrthographicCustomHelper(OrientedPlane plane)
        {
            this.plane = plane;
            this.array = new double[,]
            {
                { plane.u.X, plane.u.Y, plane.u.Z },
                { plane.v.X, plane.v.Y, plane.v.Z },
            };
            this.matrix = new RealMatrix(this.array);
        }
    }
}
