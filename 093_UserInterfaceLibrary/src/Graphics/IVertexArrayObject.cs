/*
 * Common contract for drawable buffer objects: an integer VAO handle, visibility, the projection
 * dimension the object belongs to, a disposal mark and a Draw call.
 */
using System;

namespace UserInterfaceLibrary.Graphics
{
    public interface IVertexArrayObject : IDisposable
    {
        int VAO { get; }
        bool IsVisible { get; set; }
        DimensionType CameraProjectionType { get; }
        bool MarkForDisposal { get; set; }
        void Draw();
    }
}
