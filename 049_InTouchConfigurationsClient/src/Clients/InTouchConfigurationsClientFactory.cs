using GDPR.Core;
using InTouch.Configurations.Client.Clients.Information;
using InTouch.Configurations.Client.Clients.Language;
using InTouch.Configurations.Client.Services.Configurations;
using InTouch.Conventions;
using InTouch.Logging;
using InTouch.SymlinksManagement.Services;
using Velnonor.Logging;

namespace InTouch.Configurations.Client.Clients
{
	/// <summary>
	/// Each Generate call returns a new client rather than a cached one.
	/// </summary>
	public interface IInTouchConfigurationsClientFactory
	{
		ILanguageClient GenerateLanguageClient();
		IInformationClient GenerateInformationClient();
		IUserDetailsClient GenerateUserDetailsClient();
	}

	/// <summary>
	/// Constructs all external facing InTouch client libraries.
	/// </summary>
	public class InTouchConfigurationsClientFactory : IInTouchConfigurationsClientFactory
	{
		private readonly IGlobalSettingsProvider _settingsProvider;
        private readonly ILogger _logger;
        private readonly ISymbolicLink _symbolicLinkManager;
        private readonly IApplicationEnvironment _applicationEnvironment;
        private readonly IGDPRCoreClient _gdpr;

        /// <summary>
        /// InTouchConfigurationsClientFactory constructor
        /// </summary>
        /// <param name="settingsProvider"> Component that can read/write the InTouch global settings file and it's values </param>
        /// <param name="logger">InTouch logger instance</param>
        /// <param name="symbolicLinkManager">Symbolic link manager</param>
        /// <param name="applicationEnvironment">InTouch application environment service interface</param>
        /// <param name="gdpr">Provides information about current user interacting with InTouch system</param>
        public InTouchConfigurationsClientFactory(IGlobalSettingsProvider settingsProvider, ILogger logger, ISymbolicLink symbolicLinkManager, IApplicationEnvironment applicationEnvironment, IGDPRCoreClient gdpr)
		{
			_settingsProvider = settingsProvider;
			_logger = logger;
			_symbolicLinkManager = symbolicLinkManager;
			_applicationEnvironment = applicationEnvironment;
			_gdpr = gdpr;
		}

		/// <summary>
		/// Creates a new instance of a ILanguageClient
		/// As a best practice this should be a singleton instance.
		/// Multiple instantiations can cause undesirable application behavior and memory leaks.
		/// </summary>
		/// <returns>A new instance of LanguageClient</returns>
		public ILanguageClient GenerateLanguageClient()
		{
			// Every LanguageClient rereads the settings file once a second for each subscriber to
			// Language, so callers should keep one instance, as the summary advises.
			return new LanguageClient(_settingsProvider);
		}

		/// <summary>
		/// Creates a new instance of a IInformationClient
		/// As a best practice this should be a singleton instance.
		/// Multiple instantiations can cause undesirable application behavior and memory leaks.
		/// </summary>
		/// <returns>A new instance of InformationClient</returns>
		public IInformationClient GenerateInformationClient()
		{
			// Holds only the shared link manager and logger, so extra instances cost little.
			return new InformationClient(_symbolicLinkManager, _logger);
		}

		/// <summary>
		/// Returns a new pass-through over this factory's environment and GDPR client. The flags
		/// are read on each call, not at creation.
		/// </summary>
		public IUserDetailsClient GenerateUserDetailsClient()
		{
			return new UserDetailsClient(_applicationEnvironment, _gdpr);
        }
    }
}
