/*
 * Creates a new WQL searcher for each query and hands it the environment variables it uses for
 * fallback values.
 */
using GDPR.Core.Services.Localization;

namespace GDPR.Core.Services.Wql
{
    internal class WqlFactory : IWqlFactory
    {
        private readonly IEnvironmentVariables _environmentVariables;

        public IWqlObjectSearcher SearcherFor(string query) => new WqlObjectSearcher(query, _environmentVariables);

        public WqlFactory(IEnvironmentVariables environmentVariables)
        {
            _environmentVariables = environmentVariables;
        }
    }
}
