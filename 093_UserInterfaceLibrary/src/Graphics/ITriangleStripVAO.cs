/*
 * A vertex array object for triangle strips, with a flag to switch blending on or off.
 */
using System;

namespace UserInterfaceLibrary.Graphics
{
    public interface ITriangleStripVAO : IVertexArrayObject, IDisposable
    {
        bool Blend { get; set; }
    }
}
