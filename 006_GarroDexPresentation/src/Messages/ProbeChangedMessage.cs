/*
 * Empty message type; its arrival is the only information it conveys.
 */
namespace GarroDex.Presentation.Messages
{
    public class ProbeChangedMessage
    {
    }
}
