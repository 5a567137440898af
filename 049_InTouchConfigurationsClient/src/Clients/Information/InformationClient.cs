/*
 * Resolves the folder of a named app on disk. It takes the configured installation path from
 * InTouchEnvironment, requires that folder to exist, and returns the real path that the symbolic
 * link manager resolves it to.
 */
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.Logging;
using InTouch.SymlinksManagement.Services;
using System;
using System.IO;

namespace InTouch.Configurations.Client.Clients.Information
{
	public interface IInformationClient
	{
		string GetApplicationFolderPath(string app);
	}

	internal class InformationClient : IInformationClient
	{
        private readonly ISymbolicLink _symbolicLinkManager;
		private readonly ILogger _logger;

        public string GetApplicationFolderPath(string app)
        {
            var configedPath = InTouchEnvironment.AppInstallationFolder(app);

            // A missing folder throws here, before any link resolution is tried, so callers get
            // InvalidOperationException for both kinds of failure.
            if (!Directory.Exists(configedPath))
            {
                throw new InvalidOperationException($"Path for required app {app} is not available.");
            }

            try
            {
                return _symbolicLinkManager.GetRealPath(configedPath);
            }
            catch (Exception e)
            {
                // The original exception is only logged; the exception thrown next carries no
                // inner exception.
                LogFormatters.LogInTouchClientError(_logger, nameof(InformationClient), $"Unexpected error while getting real path for {app}", e);
                throw new InvalidOperationException($"Failed to calculate real path for required app {app}.");
            }
        }
			
		public InformationClient(ISymbolicLink symbolicLinkManager, ILogger logger)
		{
            _symbolicLinkManager = symbolicLinkManager;
            _logger = logger;
		}
	}
}
