/*
 * Stands in for the GDPR client with fixed answers. Every GDPR query emits a single result with
 * choice false and optedForApp true, and every update reports false. The user reports as an
 * employee, and the logged-in user and domain are empty strings. The class keeps no state, and
 * Dispose does nothing.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using GDPR.Core;

namespace InTouch.SetupContentFileDownloader
{
    public class DoNothing : IGDPRCoreClient
    {
        public void Dispose()
        {
        }

        public IObservable<(bool choice, bool optedForApp)> GDPRFor(string app, string user)
        {
            return Observable.Return((false, true));
        }

        public IObservable<(bool choice, bool optedForApp)> GDPRForCurrentUser(string app, IScheduler scheduler = null)
        {
            return Observable.Return((false, true));
        }

        public IObservable<(bool choice, bool optedForApp)> GDPRMonitoringUser(string app, IScheduler scheduler = null)
        {
            return Observable.Return((false, true));
        }

        /// <summary>
        /// Updates are never stored, so callers see every update attempt fail.
        /// </summary>
        public bool TryUpdate(string app, string user, bool choice)
        {
            return false;
        }

        public bool TryUpdateForCurrentUser(string app, bool choice, IScheduler scheduler = null)
        {
            return false;
        }

        public GDPRLocal CustomerLocation => default;
        public bool VELNONOREmployee => true;

        public IObservable<string> LoggedInUser => Observable.Return(String.Empty);

        public IObservable<string> LoggedInUserDomain => Observable.Return(String.Empty);
    }
}
