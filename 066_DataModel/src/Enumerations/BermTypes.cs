/*
 * Classifies a berm as compliant, uncompliant or invalid.
 */
namespace Enumerations
{
    public enum BermTypes
    {
        Compliant,
        Uncompliant,
        Invalid
    }
}
