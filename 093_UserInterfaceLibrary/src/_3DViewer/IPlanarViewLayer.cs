/*
 * A view layer bounded by a settable top-left and bottom-right 2D corner.
 */
using PointsLib;
using System;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer
{
    public interface IPlanarViewLayer : IViewLayer, IDisposable
    {
        PointsLib.I2DCoordinate TopLeft { get; set; }
        PointsLib.I2DCoordinate BottomRight { get; set; }
    }
}
