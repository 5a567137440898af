/*
 * Creates core clients over services built once per factory and shared by every client it makes: a
 * settings repository, a settings-file monitor, a WQL user data service and a user classification.
 * Each client gets its own SettingsManager over the shared repository and monitor. Disposing the
 * factory disposes the repository, monitor and classification.
 */
using GDPR.Core.Services.Localization;
using GDPR.Core.Services.Settings;
using GDPR.Core.Services.Wql;
using System;

namespace GDPR.Core
{
    public class GDPRCoreClientFactory : IDisposable
    {
        private readonly ISettingsRepository _settingsRepository;
        private readonly IGlobalSettingsMonitor _settingsMonitor;
        private readonly IUserClassification _userClassification;
        private readonly IWqlUserDataService _userDataService;

        public IGDPRCoreClient NewGDPRCoreClient() => new CoreClient(new SettingsManager(_settingsRepository, _settingsMonitor), _userClassification, _userDataService);

        internal GDPRCoreClientFactory(IConventionsProvider conventionsProvider, ILocalizationProvider localizationProvider, IEnvironmentVariables environmentVariables)
        {
            // Built before the monitor because its constructor creates the settings folder and
            // file, and the monitor yields a never-firing stream when that folder is missing.
            _settingsRepository = new SettingsRepository(conventionsProvider);
            _settingsMonitor = new GlobalSettingsMonitor(conventionsProvider);
            _userDataService = new WqlUserDataService(new WqlFactory(environmentVariables));
            _userClassification = new UserClassification(localizationProvider, _userDataService);
        }
        public GDPRCoreClientFactory() : this(new ConventionsProvider(), new LocalizationProvider(), new EnvironmentVariables()) { }


        public void Dispose()
        {
            _settingsRepository?.Dispose();
            _settingsMonitor?.Dispose();
            _userClassification?.Dispose();
        }
    }
}
