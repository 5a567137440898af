/*
 * Keeps the latest settings for one client and re-reads them from the repository whenever the
 * monitor reports a file change. A BehaviorSubject seeded with an initial read gives each new
 * subscriber the current settings at once. Values equal to the previous one are dropped both on
 * re-read and for subscribers. Updates go straight to the repository, and the file write they
 * cause comes back through the monitor.
 */
using GDPR.Core.Services.Domain;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace GDPR.Core.Services.Settings
{
    internal class SettingsManager : ISettingsManager
    {
        private readonly ISettingsRepository _settingsRepository;
        private readonly IObservable<GDPRSettings> _settings;
        private readonly BehaviorSubject<GDPRSettings> _settingsReporter;
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        public IObservable<GDPRSettings> Settings => _settings.DistinctUntilChanged();

        public bool TryUpdate(string app, string user, bool choice) => _settingsRepository.TryUpdateSetting(app, user, choice);

        public SettingsManager(ISettingsRepository settingsRepository, IGlobalSettingsMonitor settingsMonitor)
        {
            _settingsRepository = settingsRepository;
            _settings = _settingsReporter = new BehaviorSubject<GDPRSettings>(_settingsRepository.ReadSettings());
            var settingsUpdatedObservable = settingsMonitor.SettingsUpdated
                .Select(_ => _settingsRepository.ReadSettings())
                .DistinctUntilChanged()
                .Publish();

            var settingsUpdatedSubscription = settingsUpdatedObservable.Subscribe(gdpr => _settingsReporter?.OnNext(gdpr));
            _subscriptions.Add(settingsUpdatedSubscription);
            // Connecting here starts listening at construction, so file changes update the subject
            // even before any client subscribes.
            settingsUpdatedObservable.Connect();
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
            _settingsReporter.Dispose();
        }
    }
}
