/*
 * Monitorable, deep-cloneable point that also carries a read-only Guid ID.
 */
using System;

namespace PointsLib.Monitoring
{
    public interface IMonitorableWithID : IMonitorable, IDeepCloneable3DCoordinate<IMonitorableWithID>
    {
        Guid ID { get; }
    }
}
