/*
 * A single renderable point: a float position X, Y, Z plus a colour split into alpha, red, green
 * and blue channels.
 */
namespace UserInterfaceLibrary.Graphics
{
    public interface IPointData
    {
        float X { get; }
        float Y { get; }
        float Z { get; }
        float Alpha { get; }
        float Red { get; }
        float Green { get; }
        float Blue { get; }
    }
}
