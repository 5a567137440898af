/*
 * Has no members; only the type of an instance carries meaning.
 */
namespace GarroDex.Presentation.Messages
{
    public class WirelessConfigurationMoveToSearchNetworkMessage
    {
    }
}
