/*
 * A view layer whose vertical extent is set through MaxZ and MinZ.
 */
using MathsLib;
using PointsLib;
using System;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer
{
    public interface IBoundingBoxViewLayer : IViewLayer, IDisposable
    {
        float MaxZ { get; set; }
        float MinZ { get; set; }
    }
}
