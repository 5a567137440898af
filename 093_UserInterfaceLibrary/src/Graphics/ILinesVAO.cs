/*
 * A vertex array object for lines that also exposes a settable line width.
 */
using System;

namespace UserInterfaceLibrary.Graphics
{
    public interface ILinesVAO : IVertexArrayObject, IDisposable
    {
        float LineWidth { get; set; }
    }
}
