/*
 * Set of displaced points that lists its reference points, tests whether one is present and maps a
 * reference to a point.
 */
using System.Collections.Generic;

namespace PointsLib.Monitoring
{
    public interface IDisplacedPointSet<T> : I3DPointSet<T> where T : IDisplacedPoint
    {
        IEnumerable<IMonitorable> ReferencePoints { get; }
        bool ContainsReference(IMonitorable reference_point);
        T Map(IMonitorable reference);
    }
}
