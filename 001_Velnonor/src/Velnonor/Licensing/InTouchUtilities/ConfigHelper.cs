/*
 * Builds an InTouch configuration client factory and hands it a logger for this class; each read
 * of Get composes a new factory instead of caching one.
 */
using Velnonor.Logging;
using InTouch.Configurations.Client;
using InTouch.Configurations.Client.Clients;

namespace Velnonor.Licensing.InTouchUtilities
{
    internal static class ConfigHelper
    {
        /// <summary>
        /// Creates a new client factory.
        /// </summary>
        internal static IInTouchConfigurationsClientFactory Get => ClientFactoryComposer.Compose(Log.For(typeof(ConfigHelper)));
    }
}
