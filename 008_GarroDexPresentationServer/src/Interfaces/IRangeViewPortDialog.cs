/*
 * Dialog contract for a device identified by serial number that displays a range viewport. Callers
 * set the viewport size and valid bounds, and push the rectangle position along with range,
 * exposure and scan-arm status.
 */
using System.Diagnostics.CodeAnalysis;

namespace GarroDex.Presentation.Server.Interfaces
{
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    public interface IRangeViewPortDialog : IDialog
    {
        string DeviceSerialNumber { get; }

        void SetViewPortProperties(long rangeViewPortWidth, long rangeViewPortHeight, long validLeftBound, long validTopBound, long validRightBound, long validBottomBound);

        void UpdateRectangleCoordinates(long x, long y);

        void UpdateRangeStatus(RangeStatus newStaus);

        void UpdateExposureStatus(ExposureStatus status);

        void UpdateScanArmStatus(ScanArmStatus status);
    }
}
