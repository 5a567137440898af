/*
 * Answers whether a user has given consent for an app, as observable streams of (choice, whether
 * the choice came from stored settings). Requests for a named user, the current user or a
 * monitored user all go through SwitchByOS. On Unix or macOS it returns a fixed false pair.
 * Otherwise it pairs distinct user names with the latest settings, and falls back to the
 * classification default when nothing is stored. Updates write straight to the settings manager.
 */
using GDPR.Core.Services.Settings;
using GDPR.Core.Services.Localization;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using GDPR.Core.Services.Wql;
using System.Reactive.Threading.Tasks;

namespace GDPR.Core
{
    internal class CoreClient : IGDPRCoreClient, IDisposable
    {
        private readonly ISettingsManager _settingsManager;
        private readonly IUserClassification _users;
        private readonly IWqlUserDataService _userDataService;

        IObservable<(bool choice, bool isChoiceInfluenced)> IGDPRCoreClient.GDPRFor(string app, string user) => SwitchByOS(app, Observable.Return(user));

        public IObservable<(bool choice, bool isChoiceInfluenced)> GDPRForCurrentUser(string app, IScheduler scheduler = null) => SwitchByOS(app, _userDataService.User);

        public static TimeSpan UserMonitorRefreshRate => TimeSpan.FromSeconds(5);

        public IObservable<(bool choice, bool isChoiceInfluenced)> GDPRMonitoringUser(string app, IScheduler scheduler = null) => SwitchByOS(app, _userDataService.MonitorUser(scheduler ?? Scheduler.Default));

        public bool TryUpdate(string app, string user, bool choice) => _settingsManager.TryUpdate(app, user, choice);

        /// <summary>
        /// Takes only the first user the monitor emits and blocks on Result until it arrives, so
        /// the calling thread waits for the user lookup.
        /// </summary>
        public bool TryUpdateForCurrentUser(string app, bool choice, IScheduler scheduler = null) =>
            _userDataService.MonitorUser(scheduler ?? Scheduler.Default)
            .Take(1)
            .Select(user => _settingsManager.TryUpdate(app, user, choice)).ToTask().Result;

        public GDPRLocal CustomerLocation => _users.IsEuropeanCustomer ? GDPRLocal.Europe : GDPRLocal.RestOfTheWorld;

        public bool VELNONOREmployee => _users.IsVelnonorPersonnel;


        public IObservable<string> LoggedInUser => _userDataService.User;

        public IObservable<string> LoggedInUserDomain => _userDataService.Domain;

        public CoreClient(ISettingsManager settingsManager, IUserClassification users, IWqlUserDataService userDataService)
        {
            _settingsManager = settingsManager;
            _users = users;
            _userDataService = userDataService;
        }

        public void Dispose()
        {
            _settingsManager?.Dispose();
        }

        /// <summary>
        /// On unsupported platforms consent is off and marked as not customized.
        /// </summary>
        private static IObservable<(bool enabled, bool customized)> DefaultGDPRForUnsupportedOs => Observable.Return((enabled: false, customized: false));

        /// <summary>
        /// The platform is read when this method is called, and Switch flattens the chosen inner
        /// stream so subscribers receive its values directly.
        /// </summary>
        private IObservable<(bool enabled, bool customized)> SwitchByOS(string app, IObservable<string> windowsUser) => Observable.Return(Environment.OSVersion.Platform)
            .Select(os =>
            {
                switch (os)
                {
                    case PlatformID.MacOSX:
                    case PlatformID.Unix:
                        return DefaultGDPRForUnsupportedOs;
                    default:
                        return GDPRForUser(app, windowsUser);
                }
            })
            .Switch();

        /// <summary>
        /// CombineLatest emits nothing until both a user and settings have arrived, then
        /// re-evaluates whenever settings change. With no stored choice the pair is (DefaultGDPR(),
        /// false). The last DistinctUntilChanged drops repeated identical pairs.
        /// </summary>
        private IObservable<(bool enabled, bool customized)> GDPRForUser(string app, IObservable<string> userObservable) => userObservable.DistinctUntilChanged()
            .CombineLatest(_settingsManager.Settings, (user, settings) => settings.ChoiceFor(app, user))
            .Select(choice => (choice.HasValue ? choice.Value : _users.DefaultGDPR(), choice.HasValue))
            .DistinctUntilChanged();
    }
}
