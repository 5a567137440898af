/*
 * Point carrying a writable integer scan line number.
 */
namespace PointsLib
{
    public interface IScanLineNumberPoint
    {
        int ScanLineNumber { get; set; }
    }
}
