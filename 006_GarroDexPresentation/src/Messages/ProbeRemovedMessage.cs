/*
 * Carries no data, so receivers can act only on its type.
 */
namespace GarroDex.Presentation.Messages
{
    public class ProbeRemovedMessage
    {
    }
}
