/*
 * Progress-tracked contract for comparing monitorable point sets. It yields maps from monitorable
 * points to displaced points, for a detected change or for no change, takes a text callback for
 * the latter, and gives a description.
 */
using PointsLib.Async;
using System;
using System.Collections.Generic;

namespace PointsLib.Monitoring
{
    public interface ISlopeChangeDetector : IProgressTrackable
    {
        IDictionary<IMonitorable, IDisplacedPoint> FindChangeInSlope(I3DPointSet<IMonitorable> reference_slope, I3DPointSet<IMonitorable> changed_slope);
        IDictionary<IMonitorable, IDisplacedPoint> CreateNoChangePointSet(IEnumerable<IDisplacedPoint> displacedPoints, I3DPointSet<IMonitorable> monitorablePoints, Action<string> action);
        string GetDescriptionString();
    }
}
