/*
 * A view layer adding a settable integer SkipFactor.
 */
using System;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer
{
    public interface IPointViewLayer : IViewLayer, IDisposable
    {
        int SkipFactor { get; set; }
    }
}
