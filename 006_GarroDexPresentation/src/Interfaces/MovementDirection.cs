/*
 * Three direction values: None, Left and Right.
 */
namespace GarroDex.Presentation.Interfaces
{
    public enum MovementDirection
    {
        None,
        Left,
        Right
    }
}
