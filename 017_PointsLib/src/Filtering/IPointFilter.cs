/*
 * Point filter contracts: the non-generic part gives a name and state text, and the generic part
 * filters a point sequence and serialises itself to a string.
 */
using System.Collections.Generic;

namespace PointsLib.Filtering
{
    public interface IPointFilter
    {
        string FilterName { get; }
        string FilterState { get; }
    }

    public interface IPointFilter<T> : IPointFilter where T : I3DCoordinate
    {
        IEnumerable<T> Filter(IEnumerable<T> initial);

        string SerialiseToString();
    }
}
