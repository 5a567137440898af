/*
 * Supplies the data services server URL from app settings, falling back to a fixed default when
 * the setting is missing.
 */
using InTouch.Configurations;

namespace InTouch.DataServicesClient.Configurations;

public class ClientConfigurations : ConfigurationsProvider, IProviderClientConfigurations
{
    public string ServerUrl => AppSettings["ServerUrl"] ?? "https://data-services.example";
}
