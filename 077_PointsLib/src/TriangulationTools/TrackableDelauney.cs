/*
 * Declares an internal class with only an empty constructor and no state.
 */
using MathsLib;

using PointsLib;
using PointsLib.Triangulations;

namespace PointsLib.TriangulationTools
{
    using I3DCoordinateFactory = CoordinateFactory;

    internal class TrackableDelauney
    {
        public TrackableDelauney()
        {
        }

    }
}
