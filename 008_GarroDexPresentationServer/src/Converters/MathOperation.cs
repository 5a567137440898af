/*
 * Lists the four basic arithmetic operations: add, subtract, multiply and divide.
 */
namespace GarroDex.Presentation.Server.Converters
{
    public enum MathOperation
    {
        Add,
        Subtract,
        Multiply,
        Divide
    }
}
