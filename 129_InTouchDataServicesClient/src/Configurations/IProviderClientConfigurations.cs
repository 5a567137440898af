/*
 * Exposes the server URL that a provider client is configured with.
 */
namespace InTouch.DataServicesClient.Configurations
{
    public interface IProviderClientConfigurations
    {
        string ServerUrl { get; }
    }
}
