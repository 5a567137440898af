/*
 * A vertex array object for points, with a settable point size.
 */
using System;

namespace UserInterfaceLibrary.Graphics
{
    public interface IPointsVAO : IVertexArrayObject, IDisposable
    {
        float PointSize { get; set; }
    }
}
