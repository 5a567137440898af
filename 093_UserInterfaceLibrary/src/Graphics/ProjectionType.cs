/*
 * Perspective or orthographic projection. Orthographic is an alias that shares Othographic's
 * value, so the two names compare equal.
 */
namespace UserInterfaceLibrary.Graphics
{
    public enum ProjectionType { Perspective, Othographic, Orthographic = Othographic }
}
