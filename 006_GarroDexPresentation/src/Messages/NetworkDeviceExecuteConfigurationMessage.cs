/*
 * Mutable message holding a single integer connection id that any code may set.
 */
namespace GarroDex.Presentation.Messages
{
    public class NetworkDeviceExecuteConfigurationMessage
    {
        public int ConnectionId { get; set; }
    }
}
