using Velnonor.Licensing.Service.Library.AppToServer;
using Velnonor.Licensing.Service.Library.ServerToApp;

namespace Velnonor.Licensing.Communications
{
    public static class ClientFactory
    {
        /// <summary>
        /// Client of the Licensing Manager already running (used by a second start of it).
        /// </summary>
        public static LicensingServerToAppAPI.LicensingServerToAppAPIClient CreateClient() =>
            new(ChannelFactory.CreateManagerChannel());

        /// <summary>
        /// Client the Licensing Manager and its windows use to talk to the licensing service.
        /// </summary>
        public static LicensingAppToServerAPI.LicensingAppToServerAPIClient CreateUiClient() =>
            new(ChannelFactory.CreateClientChannel());
    }
}
