namespace PointsLib
{
    /// <summary>
    /// A 3-D point of a SICK-type line scanner: intensity, echo number and scan line number.
    /// </summary>
    public interface ISICKScannerPoint3D : I3DIntensityPoint, IEchoNumberPoint, IScanLineNumberPoint, IDeepCloneable3DCoordinate<ISICKScannerPoint3D>
    {
    }

    /// <summary>
    /// A 2-D point of a SICK-type line scanner: intensity and echo number.
    /// </summary>
    public interface ISICKScannerPoint2D : I2DIntensityPoint, IEchoNumberPoint
    {
    }
}
