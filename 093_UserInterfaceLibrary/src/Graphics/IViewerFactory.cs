/*
 * Builds a viewable from an untyped model object and a graphics surface.
 */
namespace UserInterfaceLibrary.Graphics
{
    public interface IViewerFactory
    {
        IViewable Create(object model, IGraphics graphics);
    }
}
