/*
 * Exposes a replaceable read-only list of point filters for coordinates of type T.
 */
using System.Collections.Generic;

namespace PointsLib.Filtering
{
    public interface IFilterProvider<T> where T : I3DCoordinate
    {
        IReadOnlyList<IPointFilter<T>> PointFilters { get; set; }
    }
}
