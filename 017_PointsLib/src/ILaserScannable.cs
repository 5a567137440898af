/*
 * Uniquely identified object with a scannable flag, a field of view and a scan range.
 */
using PointsLib.Acquisition;

namespace PointsLib
{
    public interface ILaserScannable : IUniquelyIdentifiable
    {
        bool IsScannable { get; }
        ScanFieldOfView ScanFieldOfView { get; }
        double ScanRange { get; }
    }
}
