/*
 * Exposes the pixel width and height of a viewing area.
 */
namespace UserInterfaceLibrary.Graphics
{
    public interface IViewPort
    {
        int Width { get; }
        int Height { get; }
    }
}
