/*
 * Lists the three rendering back ends a viewer can be built on: OpenTK, SharpGL and HelixTK.
 */
namespace UserInterfaceLibrary.Graphics
{
    public enum GraphicsEngines { OpenTK, SharpGL, HelixTK}
}
