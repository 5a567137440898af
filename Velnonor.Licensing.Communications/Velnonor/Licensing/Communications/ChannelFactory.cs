using System;
using Grpc.Core;

namespace Velnonor.Licensing.Communications
{
    /// <summary>
    /// Channels to the local licensing service and to the Licensing Manager. Both run on this
    /// machine and talk plain (insecure) gRPC.
    /// </summary>
    public static class ChannelFactory
    {
        /// <summary>
        /// Setting (environment variable) that holds the licensing service address as host:port.
        /// </summary>
        public const string ServiceAddressSetting = "VELNONOR_LICENSING_SERVICE_ADDRESS";

        public const string DefaultServiceAddress = "localhost:4550";

        /// <summary>
        /// Address the Licensing Manager serves LicensingServerToAppAPI on.
        /// </summary>
        public const string ManagerAddress = "localhost:4551";

        public static string ServiceAddress
        {
            get
            {
                var address = Environment.GetEnvironmentVariable(ServiceAddressSetting);
                return string.IsNullOrWhiteSpace(address) ? DefaultServiceAddress : address.Trim();
            }
        }

        /// <summary>
        /// Channel to the licensing service.
        /// </summary>
        public static Channel CreateClientChannel() => new Channel(ServiceAddress, ChannelCredentials.Insecure);

        /// <summary>
        /// Channel to the Licensing Manager's own server.
        /// </summary>
        public static Channel CreateManagerChannel() => new Channel(ManagerAddress, ChannelCredentials.Insecure);
    }
}
