using GDPR.Core;
using Velnonor.Logging;

namespace GDPR.Ux
{
    public class GDPRClientFactory
    {
        private readonly ILogger _logger;

        public GDPRClientFactory(ILogger logger)
        {
            _logger = logger;
        }

        public IGDPRClient Create() => new GDPRClient(new GDPRCoreClientFactory().NewGDPRCoreClient(), _logger);
    }
}
