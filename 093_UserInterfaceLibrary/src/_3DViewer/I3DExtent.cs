/*
 * Adds Z bounds to the 2D extent, plus a centre and a radius in double precision.
 */
using MathsLib;

namespace UserInterfaceLibrary._3DViewer
{
    public interface I3DExtent : I2DExtent
    {
        float MaxZ { get; }
        float MinZ { get; }
        Vector3d Centre { get; }
        double Radius { get; }
    }
}
