/*
 * Axis-aligned 2D bounds given by float minimum and maximum X and Y.
 */
namespace UserInterfaceLibrary._3DViewer
{
    public interface I2DExtent
    {
        float MaxX { get; }
        float MaxY { get; }
        float MinX { get; }
        float MinY { get; }
    }
}
