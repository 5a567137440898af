/*
 * Finds the current user and domain by querying Win32_ComputerSystem, either once per subscription
 * or by polling. Each trigger opens a new searcher, takes the first result and disposes the
 * searcher. The user and domain pair is emitted only when it differs from the last one.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace GDPR.Core.Services.Wql
{
    internal class WqlUserDataService : IWqlUserDataService
    {
        private readonly IWqlFactory _factory;
        private const string UserQuery = "SELECT * FROM Win32_ComputerSystem";
        private static TimeSpan UserMonitorRefreshRate => TimeSpan.FromSeconds(5);

        private IObservable<(string user, string domain)> RetrieveUserDataFromWql(IObservable<Unit> trigger)
        {
            // FirstOrDefault enumerates the results before the Do step disposes the searcher. A
            // query that returns no instance emits nothing for that trigger.
            return trigger.Select(_ => _factory.SearcherFor(UserQuery))
                            .Select(searcher => (matches: searcher.Get(), searcher))
                            .Select(pair => (pair.searcher, match: pair.matches.FirstOrDefault()))
                            .Do(pair => pair.searcher.Dispose()) // Need to dispose this object to prevent unmanaged code leaks
                            .Select(pair => pair.match)
                            .Where(properties => properties != null)
                            .Select(properties => (user: properties.UserName, domain: properties.Domain))
                            .DistinctUntilChanged();
        }

        public IObservable<string> MonitorUser(IScheduler scheduler = null)
        {
            // Polls at once and then every five seconds, on the given scheduler or on
            // Scheduler.Default when none is given. Repeats are removed on the whole pair, so
            // polls giving (u1, D1) and then (u1, D2) emit u1 twice.
            return RetrieveUserDataFromWql(Observable.Timer(TimeSpan.Zero, UserMonitorRefreshRate, scheduler ?? Scheduler.Default)
                      .Select(_ => Unit.Default))
                    .Select(t => t.user);
        }

        public IObservable<string> User => RetrieveUserDataFromWql(Observable.Return(Unit.Default)).Select(t => t.user);

        public IObservable<string> Domain => RetrieveUserDataFromWql(Observable.Return(Unit.Default)).Select(t => t.domain);

        public WqlUserDataService(IWqlFactory factory)
        {
            this._factory = factory;
        }
    }
}
