/*
 * Factory contract for creating the settings, server, catalog, installation, refresh and license
 * clients.
 */
using InTouch.Client.Clients.Catalog;
using InTouch.Client.Clients.DataServices;
using InTouch.Client.Clients.Installation;
using InTouch.Client.Clients.RefreshInTouch;
using InTouch.Client.Clients.Settings;

namespace InTouch.Client.Clients;

public interface IInTouchClientFactory
{
    ISettingsClient GenerateSettingsClient();
    IInTouchServerClient GenerateServerClient();
    ICatalogClient GenerateCatalogClient();
    IInstallationClient GenerateInstallationClient();
    /// <summary>
    /// Unlike GenerateInstallationClient, this takes the host URL that the installation client
    /// should target.
    /// </summary>
    IInstallationClient GenerateInstallationClientFor(string hostUrl);
    IRefreshInTouchClient GenerateRefreshInTouchClient();
    License.ILicenseClient GenerateLicenseClient();
}
